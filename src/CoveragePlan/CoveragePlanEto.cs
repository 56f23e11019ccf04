namespace gardenor.lims.adminpanel.CoveragePlan;

/// <summary>
/// A coverage plan as its entity change events carry it to other services.
/// </summary>
public class CoveragePlanEto
{
    public Guid Id { get; set; }

    public Guid? TenantId { get; set; }

    public string Name { get; set; }

    public string Code { get; set; }

    public bool Active { get; set; }

    public Guid InsuranceProviderId { get; set; }

    public Guid? LinkedRequirementsFormId { get; set; }

    public string? LinkedRequirementsFormName { get; set; }

    public int EntityVersion { get; set; }
}
