namespace gardenor.lims.adminpanel.Shared;

/// <summary>
/// An address to store: a region with copies of its region, city, state and country names.
/// </summary>
public class CreateUpdateAddressDto
{
    public Guid RegionId { get; set; }

    public string RegionName { get; set; }

    public string CityName { get; set; }

    public string StateName { get; set; }

    public string CountryName { get; set; }
}
