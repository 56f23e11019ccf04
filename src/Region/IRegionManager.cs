/*
 * Domain contract for regions. It covers fetch by id, queries left open or limited to one city
 * with an optional name, and full lists by city, state or country id. It also covers create,
 * rename, delete, and bulk calls that set a new city, state or country name on the regions under
 * that id.
 */
using FluentResults;

namespace gardenor.lims.adminpanel.Region;

public interface IRegionManager
{
    Task<Result<RegionEntity>> GetAsync(Guid id);

    Task<Result<IQueryable<RegionEntity>>> GetQueryableByCityIdAsync(Guid cityId, string? regionName = null);

    Task<IQueryable<RegionEntity>> GetQueryableAsync();

    Task<Result<List<RegionEntity>>> GetAllByCityIdAsync(Guid cityId);

    Task<Result<List<RegionEntity>>> GetAllByStateIdAsync(Guid stateId);

    Task<Result<List<RegionEntity>>> GetAllByCountryIdAsync(Guid countryId);

    Task<Result<RegionEntity>> CreateAsync(RegionEntity region);

    Task<Result<RegionEntity>> UpdateAsync(RegionEntity region, string regionName);

    Task<Result> UpdateRegionsCityNameAsync(Guid cityId, string cityName);

    Task<Result> UpdateRegionsStateNameAsync(Guid stateId, string stateName);

    Task<Result> UpdateRegionsCountryNameAsync(Guid countryId, string countryName);

    Task<Result> DeleteAsync(Guid id);
}
