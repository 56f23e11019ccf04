/*
 * Flattens a city entity into a CityDto, copying its id and name and taking the ids and names of
 * its nested State and Country.
 */
using gardenor.lims.adminpanel.City;

namespace gardenor.lims.adminpanel.City;
public static class CityMapper
{
    public static CityDto ToCityDto(this CityEntity source)
    {
        return new(
            id: source.Id,
            cityName: source.CityName,
            stateId: source.State.StateId,
            stateName: source.State.StateName,
            countryId: source.Country.CountryId,
            countryName: source.Country.CountryName
        );
    }
}
