/*
 * A nationality's new name, keyed by its id within the tenant.
 */
namespace gardenor.lims.adminpanel.LocalEventArgs.Nationality;

public class NationalityUpdatedLocalEto
{
    public Guid TenantId { get; set; }

    public Guid NationalityId { get; set; }

    public string NationalityName { get; set; }
}
