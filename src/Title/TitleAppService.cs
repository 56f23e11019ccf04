/*
 * Exposes title reads, paged lists, dropdown options, creation, renaming and deletion by
 * delegating to the title manager. Entities are turned into TitleDto through ToTitleDto. Each
 * outcome is wrapped as a FluentResults result converted to ResultDto, so manager errors are
 * returned to the caller instead of being thrown.
 */
using FluentResults;
using gardenor.lims.adminpanel.PagedResultToSelectTwo;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

namespace gardenor.lims.adminpanel.Title;

public class TitleAppService : ApplicationService, ITitleAppService
{
    private readonly ITitleManager TitleManager;
    
    public TitleAppService(
        ITitleManager titleManager)
    {
        TitleManager = titleManager;
    }

    /// <summary>
    /// A failed lookup passes the manager's errors through unchanged.
    /// </summary>
    public async Task<ResultDto<TitleDto>> GetAsync(Guid id)
    {
        var title = await TitleManager.GetAsync(id);
        if (title.IsFailed)
            return Result.Fail<TitleDto>(title.Errors).ToResultDto();

        return Result.Ok(title.Value.ToTitleDto()).ToResultDto();
    }

    public async Task<ResultDto<TitleDto>> GetByCodeAsync(string code)
    {
        var result = await TitleManager.GetByCodeAsync(code);
        // A null value is treated the same as a failure. Both return the fixed message "Title not
        // found" and drop the manager's own errors.
        if (result.IsFailed || result.Value == null)
            return Result.Fail<TitleDto>("Title not found").ToResultDto();
        
        return Result.Ok(result.Value.ToTitleDto()).ToResultDto();
    }

    public async Task<ResultDto<PagedResultDto<TitleDto>>> GetListAsync(TitleGetListDto input)
    {
        IQueryable<TitleEntity> filteredQuery = (await TitleManager.CreateFilteredQuery(input.Name)).Value;

        // The count is taken before sorting and paging, so TotalCount covers every match. For
        // example, with 45 matches, SkipCount 20 and MaxResultCount 10, Items holds 10 titles and
        // TotalCount is 45.
        var totalCount = await AsyncExecuter.CountAsync(filteredQuery);

        filteredQuery = filteredQuery
            .ApplySorting(input.Sorting)
            .ApplyPaging(input.SkipCount, input.MaxResultCount);

        var entities = await AsyncExecuter.ToListAsync(filteredQuery);
        PagedResultDto<TitleDto> result = new PagedResultDto<TitleDto>();
        result.Items = entities.Select(x => x.ToTitleDto()).ToList();
        result.TotalCount = totalCount;
        return Result.Ok(result).ToResultDto();
    }
    
    /// <summary>
    /// Every title is projected to an id with Name as Text, with no filter or paging.
    /// </summary>
    public async Task<ResultDto<List<SelectTwoDto<Guid>>>> GetTitlesSelectTwoList()
    {
        var query = await TitleManager.GetQueryableAsync();
        var Titles = await query.Select(c => new SelectTwoDto<Guid>(c.Id)
            { Text = c.Name}).ToListAsync();
        return Result.Ok(Titles).ToResultDto();
    }
    
    public async Task<ResultDto<TitleDto>> CreateAsync(CreateTitleDto input)
    {
        // The id comes from GuidGenerator, while Name and Code are taken as given.
        var titleEntity = TitleEntity.Create(
            GuidGenerator.Create(),
            input.Name,
            input.Code);
        var entity = await TitleManager.CreateAsync(titleEntity);
        return entity.IsFailed ? Result.Fail<TitleDto>(entity.Errors).ToResultDto() : Result.Ok(entity.ValueOrDefault.ToTitleDto()).ToResultDto();
    }

    /// <summary>
    /// The title is loaded first, so an unknown id returns the lookup errors and no update is
    /// attempted.
    /// </summary>
    public async Task<ResultDto<TitleDto>> UpdateAsync(Guid id, UpdateTitleDto input)
    {
        var title = await TitleManager.GetAsync(id);
        if (title.IsFailed)
            return Result.Fail<TitleDto>(title.Errors).ToResultDto();

        // Only the name is passed on. UpdateTitleDto is not read for any other field.
        var entity = await TitleManager.UpdateAsync(title.Value, input.Name);
        return entity.IsFailed ? Result.Fail<TitleDto>(entity.Errors).ToResultDto() : Result.Ok(entity.ValueOrDefault.ToTitleDto()).ToResultDto();
    }

    public async Task DeleteAsync(Guid id)
    {
        await TitleManager.DeleteAsync(id);
    }
}
