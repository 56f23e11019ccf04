/*
 * Names one deleted service by its id within its tenant.
 */
namespace gardenor.lims.adminpanel.LocalEventArgs.Service;

public class ServiceDeletedLocalEto
{
    public Guid TenantId { get; set; }

    public Guid ServiceId { get; set; }
}
