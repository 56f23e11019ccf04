/*
 * Names one deleted coverage plan by its id within its tenant.
 */
namespace gardenor.lims.adminpanel.LocalEventArgs.CoveragePlan;

public class CoveragePlanDeletedEto
{
    public Guid TenantId { get; set; }

    public Guid CoveragePlanId { get; set; }
}
