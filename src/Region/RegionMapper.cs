/*
 * Flattens a region entity into a RegionDto by copying its id and name, plus the id and name from
 * each of its City, State and Country values.
 */
namespace gardenor.lims.adminpanel.Region
{
    public static class RegionMapper
    {
        public static RegionDto ToRegionDto(this RegionEntity source)
        {
            return new RegionDto(
                source.Id,
                source.RegionName,
                source.City.CityId,
                source.City.CityName,
                source.State.StateId,
                source.State.StateName,
                source.Country.CountryId,
                source.Country.CountryName);
        }
    }
}
