/*
 * A region's new name together with its city, state and country names, keyed by region id.
 */
namespace gardenor.lims.adminpanel.LocalEventArgs.Region;

public class RegionUpdatedLocalEto
{
    public Guid TenantId { get; set; }

    public Guid RegionId { get; set; }

    public string RegionName { get; set; }

    public string CityName { get; set; }

    public string StateName { get; set; }

    public string CountryName { get; set; }
}
