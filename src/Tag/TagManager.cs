/*
 * Runs tag domain operations against the tag repository and wraps their outcomes in FluentResults
 * results. The only failure this code returns is from CreateAsync, for a duplicate name;
 * repository exceptions pass straight through to the caller.
 */
using FluentResults;
using gardenor.lims.adminpanel.Localization;
using Microsoft.Extensions.Localization;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories;

namespace gardenor.lims.adminpanel.Tag;

public class TagManager : ITagManager, ITransientDependency
{
    private readonly IRepository<TagEntity, Guid> TagRepository;
    private readonly IStringLocalizer<adminpanelResource> Localizer;

    public TagManager(IRepository<TagEntity, Guid> tagRepository, IStringLocalizer<adminpanelResource> localizer)
    {
        TagRepository = tagRepository;
        Localizer = localizer;
    }

    // An unknown id throws EntityNotFoundException from the repository.
    public async Task<Result<TagEntity>> GetAsync(Guid id) => Result.Ok(await TagRepository.GetAsync(id));

    public async Task<Result<IQueryable<TagEntity>>> CreateFilteredQuery(string? name)
    {
        var query = await TagRepository.GetQueryableAsync();
        // WhereIf adds the substring match only when the name is not blank, so null, empty or
        // whitespace returns every tag; for example, the name ent keeps a tag named Urgent.
        return Result.Ok(query.WhereIf(!string.IsNullOrWhiteSpace(name), t => t.Name.Contains(name!)));
    }

    public Task<IQueryable<TagEntity>> GetQueryableAsync() => TagRepository.GetQueryableAsync();

    public async Task<Result<TagEntity>> CreateAsync(TagEntity tag)
    {
        // An exact-name check runs before the insert; on a match, a failed result is returned with
        // the localized 410 message, filled with Tag and the duplicate name.
        if (await TagRepository.AnyAsync(t => t.Name == tag.Name))
        {
            return Result.Fail<TagEntity>(Localizer["ErrorCode:Adminpanel:410", "Tag", $"Name: {tag.Name}"]);
        }

        return Result.Ok(await TagRepository.InsertAsync(tag));
    }

    public async Task<Result<TagEntity>> UpdateAsync(TagEntity tag, string name)
    {
        // Changes the entity that is passed in, so the caller must already hold a loaded tag, for
        // example one from GetAsync.
        tag.SetName(name);
        return Result.Ok(await TagRepository.UpdateAsync(tag));
    }

    public async Task<Result> DeleteAsync(Guid id)
    {
        await TagRepository.DeleteAsync(id);
        return Result.Ok();
    }
}
