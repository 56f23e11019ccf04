using gardenor.lims.adminpanel.Args.LinkedRequirementsForm;

namespace gardenor.lims.adminpanel.Args.CoveragePlan;

/// <summary>
/// A null Code or Currency keeps what is stored; a null price list removes it.
/// </summary>
public class UpdateCoveragePlanArgs
{
    public string? Code { get; set; }

    public string Name { get; set; }

    public bool Active { get; set; }

    public bool IsDefault { get; set; }

    public bool LockSynchronization { get; set; }

    public bool NotificationSkipped { get; set; }

    public int MaximumRequestLimitPerPatient { get; set; }

    public decimal MaximumCoverageLimitPerRequest { get; set; }

    public decimal MaximumCoverageLimitPatientPerMonth { get; set; }

    public decimal MaximumCoverageLimitPatientPerYear { get; set; }

    public int MaximumServicesNumber { get; set; }

    public CreateUpdateLinkedRequirementsFormArgs? LinkedRequirementsForm { get; set; }

    // Set when the plan's form differs from its insurance provider's, which then no longer changes it.
    public bool LinkedRequirementsFormOverriden { get; set; }

    public CreateUpdateCoveragePlanEntityValueObjectArgs? Currency { get; set; }

    public CreateCoveragePlanPriceListValueObjectArgs? ParentCoveragePlan { get; set; }

    public CreateCoveragePlanPriceListValueObjectArgs? ComplementaryCoveragePlan { get; set; }

    public CreateCoveragePlanPriceListValueObjectArgs? LastComplementaryCoveragePlan { get; set; }
}
