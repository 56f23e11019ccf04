/*
 * Wraps the title repository for the app layer in the same shape as the service manager: reads
 * come back as Ok results and errors as exceptions. An update or delete writes first, then
 * publishes a local event with the tenant and title id, and the update event also carries the new
 * name; creates and reads publish nothing.
 */
using FluentResults;
using gardenor.lims.adminpanel.LocalEventArgs.Title;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.EventBus.Local;

namespace gardenor.lims.adminpanel.Title;

public class TitleManager : ITitleManager, ITransientDependency
{
    private readonly IRepository<TitleEntity, Guid> TitleRepository;
    private readonly ILocalEventBus LocalEventBus;

    public TitleManager(IRepository<TitleEntity, Guid> titleRepository,
        ILocalEventBus localEventBus)
    {
        TitleRepository = titleRepository;
        LocalEventBus = localEventBus;
    }

    // An unknown id throws EntityNotFoundException from the repository.
    public async Task<Result<TitleEntity>> GetAsync(Guid id) => Result.Ok(await TitleRepository.GetAsync(id));

    // Ok(null) when no title has the code, as the lab system's patient events read Value unchecked.
    public async Task<Result<TitleEntity>> GetByCodeAsync(string code)
    {
        var query = await TitleRepository.GetQueryableAsync();
        // The return type is not marked nullable, yet the value is null when nothing matches, so
        // IsSuccess alone does not mean a title was found.
        return Result.Ok(await query.FirstOrDefaultAsync(t => t.Code == code));
    }

    public async Task<Result<IQueryable<TitleEntity>>> CreateFilteredQuery(string? name)
    {
        var query = await TitleRepository.GetQueryableAsync();
        // A blank name returns every title; otherwise names containing it are kept, so "r" matches
        // both "Mr" and "Dr".
        return Result.Ok(query.WhereIf(!string.IsNullOrWhiteSpace(name), t => t.Name.Contains(name!)));
    }

    public Task<IQueryable<TitleEntity>> GetQueryableAsync() => TitleRepository.GetQueryableAsync();

    public async Task<Result<TitleEntity>> CreateAsync(TitleEntity title) =>
        Result.Ok(await TitleRepository.InsertAsync(title));

    // The local event carries the new name on to the patients with this title.
    public async Task<Result<TitleEntity>> UpdateAsync(TitleEntity title, string name)
    {
        // The name is set before publishing so that TitleName carries the new value.
        title.SetName(name);
        await TitleRepository.UpdateAsync(title);
        // A host title sends Guid.Empty, which the local handler base reads as the host.
        await LocalEventBus.PublishAsync(new TitleUpdatedLocalEto
        {
            TenantId = title.TenantId ?? Guid.Empty,
            TitleId = title.Id,
            TitleName = title.Name
        });
        return Result.Ok(title);
    }

    // An unknown id is left alone and raises no event.
    public async Task<Result> DeleteAsync(Guid id)
    {
        var title = await TitleRepository.FindAsync(id);
        if (title == null)
        {
            return Result.Ok();
        }

        await TitleRepository.DeleteAsync(title);
        await LocalEventBus.PublishAsync(new TitleDeletedLocalEto
        {
            TenantId = title.TenantId ?? Guid.Empty,
            TitleId = title.Id
        });
        return Result.Ok();
    }
}
