namespace gardenor.lims.adminpanel.Shared;

/// <summary>
/// An address as a region with copies of its region, city, state and country names.
/// </summary>
public class AddressDto
{
    public Guid RegionId { get; set; }

    public string RegionName { get; set; }

    public string CityName { get; set; }

    public string StateName { get; set; }

    public string CountryName { get; set; }

    public AddressDto(Guid regionId, string regionName, string cityName, string stateName, string countryName)
    {
        RegionId = regionId;
        RegionName = regionName;
        CityName = cityName;
        StateName = stateName;
        CountryName = countryName;
    }
}
