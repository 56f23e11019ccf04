namespace gardenor.lims.adminpanel.LocalEventArgs.InsuranceProvider;

/// <summary>
/// An insurance provider's code, new name and linked requirements form, for the copies in its coverage
/// plans.
/// </summary>
public class InsuranceProviderUpdatedEto
{
    public Guid TenantId { get; set; }

    public Guid InsuranceProviderId { get; set; }

    public string InsuranceProviderCode { get; set; }

    public string InsuranceProviderName { get; set; }

    public Guid? LinkedRequirementsFormId { get; set; }

    public string? LinkedRequirementsFormName { get; set; }
}
