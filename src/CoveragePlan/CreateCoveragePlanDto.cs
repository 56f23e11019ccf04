namespace gardenor.lims.adminpanel.CoveragePlan;

/// <summary>
/// A new coverage plan of an insurance provider, which gives it its limits and its linked
/// requirements form unless another form is chosen.
/// </summary>
public class CreateCoveragePlanDto : CreateUpdateCoveragePlanDto
{
    public bool Active { get; set; }

    public bool IsDefault { get; set; }

    public bool NotificationSkipped { get; set; }

    public Guid CurrencyId { get; set; }

    public Guid ProviderId { get; set; }

    public List<Guid> BranchIds { get; set; }

    public Guid? LinkedRequirementsFormId { get; set; }

    public string? LinkedRequirementsFormName { get; set; }
}
