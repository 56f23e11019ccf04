/*
 * Declares the city domain operations: lookups by id, state or country, creation, renaming, bulk
 * updates of the state and country names copied onto cities, and deletion.
 */
using FluentResults;

namespace gardenor.lims.adminpanel.City;

public interface ICityManager
{
    Task<Result<CityEntity>> GetAsync(Guid id);

    Task<Result<IQueryable<CityEntity>>> GetQueryableByStateIdAsync(Guid stateId, string? cityName = null);

    Task<Result<List<CityEntity>>> GetAllByStateIdAsync(Guid stateId);

    Task<Result<List<CityEntity>>> GetAllByCountryIdAsync(Guid countryId);

    Task<Result<CityEntity>> CreateAsync(CityEntity city);

    Task<Result<CityEntity>> UpdateAsync(CityEntity city, string cityName);

    Task<Result> UpdateCitiesStateNameAsync(Guid stateId, string stateName);

    Task<Result> UpdateCitiesCountryNameAsync(Guid countryId, string countryName);

    Task<Result> DeleteAsync(Guid id);
}
