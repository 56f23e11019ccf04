/*
 * A state's new name, keyed by state id within its tenant.
 */
namespace gardenor.lims.adminpanel.LocalEventArgs.State;

public class StateUpdatedLocalEto
{
    public Guid TenantId { get; set; }

    public Guid StateId { get; set; }

    public string StateName { get; set; }
}
