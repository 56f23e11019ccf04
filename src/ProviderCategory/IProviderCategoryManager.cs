/*
 * Domain contract for provider categories: fetch by id, open or name-filtered queries for the
 * caller to page, then create, rename and delete.
 */
using FluentResults;

namespace gardenor.lims.adminpanel.ProviderCategory;

public interface IProviderCategoryManager
{
    Task<Result<ProviderCategoryEntity>> GetAsync(Guid id);

    Task<Result<IQueryable<ProviderCategoryEntity>>> CreateFilteredQuery(string? name);

    Task<IQueryable<ProviderCategoryEntity>> GetQueryableAsync();

    Task<Result<ProviderCategoryEntity>> CreateAsync(ProviderCategoryEntity providerCategory);

    Task<Result<ProviderCategoryEntity>> UpdateAsync(ProviderCategoryEntity providerCategory, string name);

    Task<Result> DeleteAsync(Guid id);
}
