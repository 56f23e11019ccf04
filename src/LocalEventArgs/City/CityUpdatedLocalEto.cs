/*
 * A city's new name, keyed by city id within its tenant.
 */
namespace gardenor.lims.adminpanel.LocalEventArgs.City;

public class CityUpdatedLocalEto
{
    public Guid TenantId { get; set; }

    public Guid CityId { get; set; }

    public string CityName { get; set; }
}
