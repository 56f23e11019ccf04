/*
 * Editable insurance provider fields: identity, address, payment type, contract dates, category,
 * region, portal login, visit and coverage limits, and an optional linked requirements form.
 */
using gardenor.lims.adminpanel.Args.LinkedRequirementsForm;
using gardenor.lims.adminpanel.Enums;

namespace gardenor.lims.adminpanel.Args.InsuranceProvider;

public class UpdateInsuranceProviderArgs
{
    public string Name { get; set; }

    public string? Code { get; set; }

    public string? AddressLine { get; set; }

    public string? PhoneNumber { get; set; }

    public PaymentTypeEnum PaymentType { get; set; }

    public bool IsActive { get; set; }

    public bool AutoRenewal { get; set; }

    /// <summary>
    /// Not nullable, so an unset contract date stays default(DateTime) rather than null.
    /// </summary>
    public DateTime ContractStartDate { get; set; }

    public DateTime ContractExpireDate { get; set; }

    public Guid ProviderCategoryId { get; set; }

    public string? ProviderCategoryName { get; set; }

    public Guid RegionId { get; set; }

    public string? RegionName { get; set; }

    public string? CityName { get; set; }

    public string? StateName { get; set; }

    public string? CountryName { get; set; }

    public decimal VisitMinimumPaidPercentage { get; set; }

    public int MaximumServicesNumber { get; set; }

    public bool PortalLoginAccess { get; set; }

    /// <summary>
    /// Nullable, unlike PortalLoginAccess, so access can be set with no login name or password.
    /// </summary>
    public string? PortalLoginUserName { get; set; }

    public string? PortalLoginPassword { get; set; }

    public bool NotificationSkipped { get; set; }

    /// <summary>
    /// The per-month, per-year and per-request limits are decimal amounts, while the per-patient
    /// request limit below is an int count.
    /// </summary>
    public decimal MaximumCoverageLimitPatientPerMonth { get; set; }

    public decimal MaximumCoverageLimitPatientPerYear { get; set; }

    public decimal MaximumCoverageLimitPerRequest { get; set; }

    public int MaximumRequestLimitPerPatient { get; set; }

    public CreateUpdateLinkedRequirementsFormArgs? LinkedRequirementsForm { get; set; }
}
