/*
 * Coverage plan creation input: every update field, plus a Guid Id and a provider reference.
 */
namespace gardenor.lims.adminpanel.Args.CoveragePlan;

public class CreateCoveragePlanArgs : UpdateCoveragePlanArgs
{
    public Guid Id { get; set; }

    public CreateUpdateCoveragePlanEntityValueObjectArgs Provider { get; set; }
}
