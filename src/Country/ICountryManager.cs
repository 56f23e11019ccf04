/*
 * Declares the country domain operations, including a raw queryable for callers to compose further
 * filters on.
 */
using FluentResults;

namespace gardenor.lims.adminpanel.Country;

public interface ICountryManager
{
    Task<Result<CountryEntity>> GetAsync(Guid id);

    Task<Result<IQueryable<CountryEntity>>> CreateFilteredQuery(string? countryName);

    Task<IQueryable<CountryEntity>> GetQueryableAsync();

    Task<Result<CountryEntity>> CreateAsync(CountryEntity country);

    Task<Result<CountryEntity>> UpdateAsync(CountryEntity country, string countryName);

    Task<Result> DeleteAsync(Guid id);
}
