/*
 * A service changed; carries only its id and tenant, not the new values.
 */
namespace gardenor.lims.adminpanel.LocalEventArgs.Service;

public class ServiceUpdatedLocalEto
{
    public Guid TenantId { get; set; }

    public Guid ServiceId { get; set; }
}
