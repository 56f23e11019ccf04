/*
 * Carries one priced service of a coverage plan to callers. It holds the plan and service it
 * joins, the service price and its split into insurance and patient shares, and the billing flags.
 * It also holds the main price list the price came from and the service's questions and child
 * services. The constructor copies each of its twenty-four arguments into the matching property,
 * so positional callers must keep the parameter order.
 */
using gardenor.lims.adminpanel.Enums;
using gardenor.lims.adminpanel.Service;

namespace gardenor.lims.adminpanel.CoveragePlanService;

public class CoveragePlanServiceDto : EntityDto<Guid>
{
    public Guid CoveragePlanId { get; set; }

    public string CoveragePlanCode { get; set; }

    public Guid ServiceId { get; set; }

    public string ServiceCode { get; set; }

    public string ServiceHISCode { get; set; }

    public string ServiceName { get; set; }

    public ServiceTypeEnum ServiceType { get; set; }

    /// <summary>
    /// This and the four split fields below are copied as given; this type derives none of them
    /// from the others.
    /// </summary>
    public decimal ServicePrice { get; set; }

    public decimal InsuranceCoveragePercentage { get; set; }

    public decimal PatientPercentage { get; set; }

    public decimal InsuranceCoveragePrice { get; set; }

    public decimal PatientPrice { get; set; }

    public bool Taxable { get; set; }

    public bool Discountable { get; set; }

    public bool PreAuthorization { get; set; }

    public bool Refundable { get; set; }

    public bool IsPrintable { get; set; }

    public bool IsProfile { get; set; }

    /// <summary>
    /// IsPrintable, IsProfile and IsActive describe the service itself, not its price on the plan.
    /// </summary>
    public bool IsActive { get; set; }

    public decimal RefundablePercentage { get; set; }

    /// <summary>
    /// Null when the price did not come from a main price list.
    /// </summary>
    public Guid? MainPriceListId { get; set; }

    /// <summary>
    /// Both lists are kept as passed; a null list stays null rather than becoming empty.
    /// </summary>
    public List<ServiceQuestionsDto> Questions { get; set; }

    public List<ServiceChildServiceDto> ChildServices { get; set; }

    public CoveragePlanServiceDto(Guid id, Guid coveragePlanId, string coveragePlanCode, Guid serviceId, string serviceCode,
        string serviceHISCode, string serviceName, ServiceTypeEnum serviceType, decimal servicePrice,
        decimal insuranceCoveragePercentage, decimal patientPercentage, decimal insuranceCoveragePrice, decimal patientPrice,
        bool taxable, bool discountable, bool preAuthorization, bool refundable, bool isPrintable, bool isProfile, bool isActive,
        decimal refundablePercentage, Guid? mainPriceListId, List<ServiceQuestionsDto> questions,
        List<ServiceChildServiceDto> childServices)
    {
        Id = id;
        CoveragePlanId = coveragePlanId;
        CoveragePlanCode = coveragePlanCode;
        ServiceId = serviceId;
        ServiceCode = serviceCode;
        ServiceHISCode = serviceHISCode;
        ServiceName = serviceName;
        ServiceType = serviceType;
        ServicePrice = servicePrice;
        InsuranceCoveragePercentage = insuranceCoveragePercentage;
        PatientPercentage = patientPercentage;
        InsuranceCoveragePrice = insuranceCoveragePrice;
        PatientPrice = patientPrice;
        Taxable = taxable;
        Discountable = discountable;
        PreAuthorization = preAuthorization;
        Refundable = refundable;
        IsPrintable = isPrintable;
        IsProfile = isProfile;
        IsActive = isActive;
        RefundablePercentage = refundablePercentage;
        MainPriceListId = mainPriceListId;
        Questions = questions;
        ChildServices = childServices;
    }
}
