/*
 * Names several deleted coverage plans at once, by their ids within one tenant.
 */
namespace gardenor.lims.adminpanel.LocalEventArgs.CoveragePlan;

public class CoveragePlanManyDeletedEto
{
    public Guid TenantId { get; set; }

    public List<Guid> CoveragePlanIds { get; set; }
}
