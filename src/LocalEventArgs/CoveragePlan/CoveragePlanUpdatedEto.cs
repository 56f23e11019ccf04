/*
 * A coverage plan changed; carries only its id and tenant, not the new values.
 */
namespace gardenor.lims.adminpanel.LocalEventArgs.CoveragePlan;

public class CoveragePlanUpdatedEto
{
    public Guid TenantId { get; set; }

    public Guid CoveragePlanId { get; set; }
}
