/*
 * Domain service for provider categories over one repository, with the same shape as the patient
 * location manager. It returns Ok results throughout, surfaces failures as repository exceptions,
 * and hands filtered queries back unexecuted.
 */
using FluentResults;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories;

namespace gardenor.lims.adminpanel.ProviderCategory;

public class ProviderCategoryManager : IProviderCategoryManager, ITransientDependency
{
    private readonly IRepository<ProviderCategoryEntity, Guid> ProviderCategoryRepository;

    public ProviderCategoryManager(IRepository<ProviderCategoryEntity, Guid> providerCategoryRepository)
    {
        ProviderCategoryRepository = providerCategoryRepository;
    }

    // An unknown id throws EntityNotFoundException from the repository.
    public async Task<Result<ProviderCategoryEntity>> GetAsync(Guid id) => Result.Ok(await ProviderCategoryRepository.GetAsync(id));

    public async Task<Result<IQueryable<ProviderCategoryEntity>>> CreateFilteredQuery(string? name)
    {
        var query = await ProviderCategoryRepository.GetQueryableAsync();
        // A null or blank name skips the filter. Otherwise the match is by substring, so "lab"
        // matches "Outside lab".
        return Result.Ok(query.WhereIf(!string.IsNullOrWhiteSpace(name), p => p.Name.Contains(name!)));
    }

    public Task<IQueryable<ProviderCategoryEntity>> GetQueryableAsync() => ProviderCategoryRepository.GetQueryableAsync();

    public async Task<Result<ProviderCategoryEntity>> CreateAsync(ProviderCategoryEntity providerCategory) =>
        Result.Ok(await ProviderCategoryRepository.InsertAsync(providerCategory));

    public async Task<Result<ProviderCategoryEntity>> UpdateAsync(ProviderCategoryEntity providerCategory, string name)
    {
        // Renames in memory first, then saves through the repository and returns what the
        // repository gives back.
        providerCategory.SetName(name);
        return Result.Ok(await ProviderCategoryRepository.UpdateAsync(providerCategory));
    }

    public async Task<Result> DeleteAsync(Guid id)
    {
        await ProviderCategoryRepository.DeleteAsync(id);
        // Ok is returned once the repository call completes without throwing.
        return Result.Ok();
    }
}
