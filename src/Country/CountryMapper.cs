/*
 * Maps a country entity to a CountryDto holding just its id and name.
 */
using gardenor.lims.adminpanel.Country;

namespace gardenor.lims.adminpanel.Country;
public static class CountryMapper
{
    public static CountryDto ToCountryDto(this CountryEntity source)
    {
        return new(
            id: source.Id,
            countryName: source.CountryName
        );
    }
}
