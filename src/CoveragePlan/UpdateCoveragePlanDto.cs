/*
 * The edit form of a coverage plan. It holds the shared name and price list fields plus
 * activation, currency, branches, the per-patient and per-request limits, and the linked form.
 * Unlike CreateCoveragePlanDto, it has no provider field.
 */
namespace gardenor.lims.adminpanel.CoveragePlan;

public class UpdateCoveragePlanDto : CreateUpdateCoveragePlanDto
{
    public bool Active { get; set; }

    public bool IsDefault { get; set; }

    public bool NotificationSkipped { get; set; }

    public Guid CurrencyId { get; set; }

    public List<Guid> BranchIds { get; set; }

    public int MaximumRequestLimitPerPatient { get; set; }

    public decimal MaximumCoverageLimitPerRequest { get; set; }

    public decimal MaximumCoverageLimitPatientPerMonth { get; set; }

    public decimal MaximumCoverageLimitPatientPerYear { get; set; }

    public int MaximumServicesNumber { get; set; }

    public Guid? LinkedRequirementsFormId { get; set; }

    public string? LinkedRequirementsFormName { get; set; }
}
