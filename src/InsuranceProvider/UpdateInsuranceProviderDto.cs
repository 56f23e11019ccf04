/*
 * Carries every editable field of an insurance provider in one request. It is flat except for the
 * address, a nested CreateUpdateAddressDto, and the additional info, a list of
 * AdditionalInfoDtoForValueObject items. The requirements form arrives as an id plus a copy of its
 * name.
 */
using gardenor.lims.adminpanel.AdditionalInfo;
using gardenor.lims.adminpanel.Enums;
using gardenor.lims.adminpanel.Shared;

namespace gardenor.lims.adminpanel.InsuranceProvider;

/// <summary>
/// An insurance provider's fields as edited; PortalLoginUserName and PortalLoginPassword change its
/// login user, and an empty one keeps what is stored.
/// </summary>
public class UpdateInsuranceProviderDto
{
    public string Name { get; set; }

    public string? Code { get; set; }

    public string? AddressLine { get; set; }

    public string? PhoneNumber { get; set; }

    public PaymentTypeEnum PaymentType { get; set; }

    public bool IsActive { get; set; }

    public bool AutoRenewal { get; set; }

    public DateTime ContractStartDate { get; set; }

    public DateTime ContractExpireDate { get; set; }

    public Guid ProviderCategoryId { get; set; }

    /// <summary>
    /// Nullable while ProviderCategoryId is not: a request that leaves out the id gets Guid.Empty,
    /// and one that leaves out the name gets null.
    /// </summary>
    public string? ProviderCategoryName { get; set; }

    public CreateUpdateAddressDto? Address { get; set; }

    public decimal VisitMinimumPaidPercentage { get; set; }

    public int MaximumServicesNumber { get; set; }

    public bool PortalLoginAccess { get; set; }

    public string? PortalLoginUserName { get; set; }

    public string? PortalLoginPassword { get; set; }

    public bool NotificationSkipped { get; set; }

    public decimal MaximumCoverageLimitPatientPerMonth { get; set; }

    public decimal MaximumCoverageLimitPatientPerYear { get; set; }

    public decimal MaximumCoverageLimitPerRequest { get; set; }

    public int MaximumRequestLimitPerPatient { get; set; }

    public Guid? LinkedRequirementsFormId { get; set; }

    public string? LinkedRequirementsFormName { get; set; }

    public List<AdditionalInfoDtoForValueObject>? AdditionalInfo { get; set; }
}
