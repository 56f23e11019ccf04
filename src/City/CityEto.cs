namespace gardenor.lims.adminpanel.City;

/// <summary>
/// A city as its entity change events carry it to other services.
/// </summary>
public class CityEto
{
    public Guid Id { get; set; }

    public Guid? TenantId { get; set; }

    public string Name { get; set; }

    public Guid CountryId { get; set; }

    public string CountryName { get; set; }

    public Guid StateId { get; set; }

    public string StateName { get; set; }

    public int EntityVersion { get; set; }
}
