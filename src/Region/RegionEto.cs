namespace gardenor.lims.adminpanel.Region;

/// <summary>
/// A region as its entity change events carry it to other services.
/// </summary>
public class RegionEto
{
    public Guid Id { get; set; }

    public Guid? TenantId { get; set; }

    public string Name { get; set; }

    public Guid CountryId { get; set; }

    public string CountryName { get; set; }

    public Guid StateId { get; set; }

    public string StateName { get; set; }

    public Guid CityId { get; set; }

    public string CityName { get; set; }

    public int EntityVersion { get; set; }
}
