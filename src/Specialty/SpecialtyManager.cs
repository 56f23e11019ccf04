/*
 * Domain service that wraps the specialty repository and returns each success as Result.Ok;
 * repository errors propagate as exceptions. Unlike region and state renames, a specialty rename
 * here raises no local event.
 */
using FluentResults;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories;

namespace gardenor.lims.adminpanel.Specialty;

public class SpecialtyManager : ISpecialtyManager, ITransientDependency
{
    private readonly IRepository<SpecialtyEntity, Guid> SpecialtyRepository;

    public SpecialtyManager(IRepository<SpecialtyEntity, Guid> specialtyRepository)
    {
        SpecialtyRepository = specialtyRepository;
    }

    // An unknown id throws EntityNotFoundException from the repository.
    public async Task<Result<SpecialtyEntity>> GetAsync(Guid id) => Result.Ok(await SpecialtyRepository.GetAsync(id));

    /// <summary>
    /// A null, empty or whitespace name returns every specialty; otherwise the query keeps only
    /// names that contain it.
    /// </summary>
    public async Task<Result<IQueryable<SpecialtyEntity>>> CreateFilteredQuery(string? name)
    {
        var query = await SpecialtyRepository.GetQueryableAsync();
        return Result.Ok(query.WhereIf(!string.IsNullOrWhiteSpace(name), s => s.Name.Contains(name!)));
    }

    public Task<IQueryable<SpecialtyEntity>> GetQueryableAsync() => SpecialtyRepository.GetQueryableAsync();

    /// <summary>
    /// The result's value is the entity that InsertAsync returns.
    /// </summary>
    public async Task<Result<SpecialtyEntity>> CreateAsync(SpecialtyEntity specialty) =>
        Result.Ok(await SpecialtyRepository.InsertAsync(specialty));

    /// <summary>
    /// The entity is renamed before it is saved, and the result carries the entity that UpdateAsync
    /// returns.
    /// </summary>
    public async Task<Result<SpecialtyEntity>> UpdateAsync(SpecialtyEntity specialty, string name)
    {
        specialty.SetName(name);
        return Result.Ok(await SpecialtyRepository.UpdateAsync(specialty));
    }

    public async Task<Result> DeleteAsync(Guid id)
    {
        await SpecialtyRepository.DeleteAsync(id);
        return Result.Ok();
    }
}
