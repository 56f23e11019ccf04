using FluentResults;
using gardenor.lims.adminpanel.Localization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Localization;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories;

namespace gardenor.lims.adminpanel.Title;

public class TitleManager : ITitleManager, ITransientDependency
{
    private readonly IRepository<TitleEntity, Guid> TitleRepository;
    private readonly IStringLocalizer<adminpanelResource> Localizer;

    public TitleManager(IRepository<TitleEntity, Guid> titleRepository, IStringLocalizer<adminpanelResource> localizer)
    {
        TitleRepository = titleRepository;
        Localizer = localizer;
    }

    // An unknown id throws EntityNotFoundException from the repository.
    public async Task<Result<TitleEntity>> GetAsync(Guid id) => Result.Ok(await TitleRepository.GetAsync(id));

    // Ok(null) when no title has the code, as the lab system's patient events read Value unchecked.
    public async Task<Result<TitleEntity>> GetByCodeAsync(string code)
    {
        var query = await TitleRepository.GetQueryableAsync();
        return Result.Ok(await query.FirstOrDefaultAsync(t => t.Code == code));
    }

    public async Task<Result<IQueryable<TitleEntity>>> CreateFilteredQuery(string? name)
    {
        var query = await TitleRepository.GetQueryableAsync();
        return Result.Ok(query.WhereIf(!string.IsNullOrWhiteSpace(name), t => t.Name.Contains(name!)));
    }

    public Task<IQueryable<TitleEntity>> GetQueryableAsync() => TitleRepository.GetQueryableAsync();

    public async Task<Result<TitleEntity>> CreateAsync(TitleEntity title)
    {
        if (!string.IsNullOrEmpty(title.Code) && await TitleRepository.AnyAsync(t => t.Code == title.Code))
        {
            return Result.Fail<TitleEntity>(Localizer["ErrorCode:Adminpanel:410", "Title", $"Code: {title.Code}"]);
        }

        return Result.Ok(await TitleRepository.InsertAsync(title));
    }

    public async Task<Result<TitleEntity>> UpdateAsync(TitleEntity title, string name)
    {
        title.SetName(name);
        return Result.Ok(await TitleRepository.UpdateAsync(title));
    }

    public async Task<Result> DeleteAsync(Guid id)
    {
        await TitleRepository.DeleteAsync(id);
        return Result.Ok();
    }
}
