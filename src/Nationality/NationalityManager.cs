/*
 * Wraps the nationality repository in domain operations that return FluentResults Result values,
 * and announces renames and deletions on the local event bus. Reads return either one entity or a
 * queryable, optionally narrowed by name, which callers can page and sort further. Updating and
 * deleting call the repository first and publish the event only after that call returns.
 */
using FluentResults;
using gardenor.lims.adminpanel.LocalEventArgs.Nationality;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.EventBus.Local;

namespace gardenor.lims.adminpanel.Nationality;

public class NationalityManager : ITransientDependency
{
    private readonly IRepository<NationalityEntity, Guid> NationalityRepository;
    private readonly ILocalEventBus LocalEventBus;

    public NationalityManager(IRepository<NationalityEntity, Guid> nationalityRepository, ILocalEventBus localEventBus)
    {
        NationalityRepository = nationalityRepository;
        LocalEventBus = localEventBus;
    }

    // An unknown id throws EntityNotFoundException from the repository.
    public async Task<Result<NationalityEntity>> GetAsync(Guid id) => Result.Ok(await NationalityRepository.GetAsync(id));

    public async Task<Result<IQueryable<NationalityEntity>>> CreateFilteredQuery(string? name)
    {
        var query = await NationalityRepository.GetQueryableAsync();
        // WhereIf adds the Contains filter only when the name is not blank, so null, empty or
        // whitespace returns every nationality; the null-forgiving name! holds because the filter
        // is never added for a null name.
        return Result.Ok(query.WhereIf(!string.IsNullOrWhiteSpace(name), n => n.Name.Contains(name!)));
    }

    public Task<IQueryable<NationalityEntity>> GetQueryableAsync() => NationalityRepository.GetQueryableAsync();

    public async Task<Result<NationalityEntity>> CreateAsync(NationalityEntity nationality) =>
        Result.Ok(await NationalityRepository.InsertAsync(nationality));

    // The local event carries the new name on to the patients of the nationality.
    public async Task<Result<NationalityEntity>> UpdateAsync(NationalityEntity nationality, string name)
    {
        nationality.SetName(name);
        // The new name is set on the entity before it is saved, and the event below reads the name
        // back from that entity.
        await NationalityRepository.UpdateAsync(nationality);
        await LocalEventBus.PublishAsync(new NationalityUpdatedLocalEto
        {
            TenantId = nationality.TenantId ?? Guid.Empty,
            NationalityId = nationality.Id,
            NationalityName = nationality.Name
        });
        return Result.Ok(nationality);
    }

    // An unknown id deletes nothing and raises no event.
    public async Task<Result> DeleteAsync(Guid id)
    {
        var nationality = await NationalityRepository.FindAsync(id);
        if (nationality == null)
        {
            return Result.Ok();
        }

        // If the delete throws, the method stops here and publishes no event.
        await NationalityRepository.DeleteAsync(nationality);
        await LocalEventBus.PublishAsync(new NationalityDeletedLocalEto
        {
            TenantId = nationality.TenantId ?? Guid.Empty,
            NationalityId = nationality.Id
        });
        return Result.Ok();
    }
}
