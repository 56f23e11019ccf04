/*
 * Read model of an insurance provider, built through its 25-argument constructor, which copies
 * each argument into the matching property. Unlike the entity, it holds the address, provider
 * category and linked form as DTOs rather than value objects. It has no log list, and it includes
 * PortalLoginPassword.
 */
using gardenor.lims.adminpanel.Enums;
using gardenor.lims.adminpanel.ProviderCategory;
using gardenor.lims.adminpanel.Shared;

namespace gardenor.lims.adminpanel.InsuranceProvider;

public class InsuranceProviderDto : EntityDto<Guid>
{
    /// <summary>
    /// Null when the provider has no linked login user; in the entity SetUser sets it together with
    /// PortalLoginUserName.
    /// </summary>
    public Guid? UserId { get; set; }

    public string Name { get; set; }

    /// <summary>
    /// In the entity the code is fixed at creation and changes only through SetCode, never through
    /// Update.
    /// </summary>
    public string Code { get; set; }

    public string? PhoneNumber { get; set; }

    public PaymentTypeEnum PaymentType { get; set; }

    public bool IsActive { get; set; }

    public bool AutoRenewal { get; set; }

    public DateTime ContractStartDate { get; set; }

    public DateTime ContractExpireDate { get; set; }

    public string? AddressLine { get; set; }

    /// <summary>
    /// The entity keeps the address as a value object of a region id plus copied region, city,
    /// state and country names.
    /// </summary>
    public AddressDto Address { get; set; }

    public ProviderCategoryDto ProviderCategory { get; set; }

    public List<InsuranceProviderAdditionalInfoDto> AdditionalInfo { get; set; }

    public decimal VisitMinimumPaidPercentage { get; set; }

    public int MaximumServicesNumber { get; set; }

    public bool NotificationSkipped { get; set; }

    public bool PortalLoginAccess { get; set; }

    public string? PortalLoginUserName { get; set; }

    /// <summary>
    /// In the entity, an update carrying an empty or blank password leaves the stored password in
    /// place.
    /// </summary>
    public string? PortalLoginPassword { get; set; }

    public decimal MaximumCoverageLimitPerRequest { get; set; }

    public decimal MaximumCoverageLimitPatientPerMonth { get; set; }

    public decimal MaximumCoverageLimitPatientPerYear { get; set; }

    public int MaximumRequestLimitPerPatient { get; set; }

    /// <summary>
    /// Null when no requirements form is linked; an entity update that sends no form clears the
    /// link.
    /// </summary>
    public InsuranceProviderLinkedRequirementsFormDto? LinkedRequirementsForm { get; set; }

    /// <summary>
    /// Arguments follow this class's property order, not the entity's, where
    /// MaximumRequestLimitPerPatient comes before the coverage limits, so match them by name when
    /// mapping.
    /// </summary>
    public InsuranceProviderDto(Guid id, Guid? userId, string name, string code, string? phoneNumber,
        PaymentTypeEnum paymentType, bool isActive, bool autoRenewal, DateTime contractStartDate, DateTime contractExpireDate,
        string? addressLine, AddressDto address, ProviderCategoryDto providerCategory,
        List<InsuranceProviderAdditionalInfoDto> additionalInfo, decimal visitMinimumPaidPercentage, int maximumServicesNumber,
        bool notificationSkipped, bool portalLoginAccess, string? portalLoginUserName, string? portalLoginPassword,
        decimal maximumCoverageLimitPerRequest, decimal maximumCoverageLimitPatientPerMonth,
        decimal maximumCoverageLimitPatientPerYear, int maximumRequestLimitPerPatient,
        InsuranceProviderLinkedRequirementsFormDto? linkedRequirementsForm)
    {
        Id = id;
        UserId = userId;
        Name = name;
        Code = code;
        PhoneNumber = phoneNumber;
        PaymentType = paymentType;
        IsActive = isActive;
        AutoRenewal = autoRenewal;
        ContractStartDate = contractStartDate;
        ContractExpireDate = contractExpireDate;
        AddressLine = addressLine;
        Address = address;
        ProviderCategory = providerCategory;
        AdditionalInfo = additionalInfo;
        VisitMinimumPaidPercentage = visitMinimumPaidPercentage;
        MaximumServicesNumber = maximumServicesNumber;
        NotificationSkipped = notificationSkipped;
        PortalLoginAccess = portalLoginAccess;
        PortalLoginUserName = portalLoginUserName;
        PortalLoginPassword = portalLoginPassword;
        MaximumCoverageLimitPerRequest = maximumCoverageLimitPerRequest;
        MaximumCoverageLimitPatientPerMonth = maximumCoverageLimitPatientPerMonth;
        MaximumCoverageLimitPatientPerYear = maximumCoverageLimitPatientPerYear;
        MaximumRequestLimitPerPatient = maximumRequestLimitPerPatient;
        LinkedRequirementsForm = linkedRequirementsForm;
    }
}
