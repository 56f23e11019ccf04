/*
 * Names one deleted nationality by its id within its tenant.
 */
namespace gardenor.lims.adminpanel.LocalEventArgs.Nationality;

public class NationalityDeletedLocalEto
{
    public Guid TenantId { get; set; }

    public Guid NationalityId { get; set; }
}
