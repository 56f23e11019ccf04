/*
 * Carries a branch's region outward: its id and the region, city, state and country names, all set
 * by the constructor.
 */
namespace gardenor.lims.adminpanel.Branch;

public class BranchRegionDto
{
    public Guid RegionId { get; set; }

    public string RegionName { get; set; }

    public string CityName { get; set; }

    public string StateName { get; set; }

    public string CountryName { get; set; }

    public BranchRegionDto(Guid regionId, string regionName, string cityName, string stateName, string countryName)
    {
        RegionId = regionId;
        RegionName = regionName;
        CityName = cityName;
        StateName = stateName;
        CountryName = countryName;
    }
}
