/*
 * A city as returned to callers, with the ids and copied names of its state and country, all set
 * through the constructor.
 */
namespace gardenor.lims.adminpanel.City;

public class CityDto : EntityDto<Guid>
{
    public string CityName { get; set; }

    public Guid StateId { get; set; }

    public string StateName { get; set; }

    public Guid CountryId { get; set; }

    public string CountryName { get; set; }

    public CityDto(Guid id, string cityName, Guid stateId, string stateName, Guid countryId, string countryName)
    {
        Id = id;
        CityName = cityName;
        StateId = stateId;
        StateName = stateName;
        CountryId = countryId;
        CountryName = countryName;
    }
}
