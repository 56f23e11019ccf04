/*
 * Flat view of a region with the ids and names of its city, state and country, all set at once by
 * the constructor; its Id property comes from the EntityDto base class.
 */
namespace gardenor.lims.adminpanel.Region;

public class RegionDto : EntityDto<Guid>
{
    public string RegionName { get; set; }

    public Guid CityId { get; set; }

    public string CityName { get; set; }

    public Guid StateId { get; set; }

    public string StateName { get; set; }

    public Guid CountryId { get; set; }

    public string CountryName { get; set; }

    public RegionDto(Guid id, string regionName, Guid cityId, string cityName, Guid stateId, string stateName,
        Guid countryId, string countryName)
    {
        Id = id;
        RegionName = regionName;
        CityId = cityId;
        CityName = cityName;
        StateId = stateId;
        StateName = stateName;
        CountryId = countryId;
        CountryName = countryName;
    }
}
