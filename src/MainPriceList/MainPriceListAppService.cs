/*
 * Handles main price list requests by calling the main price list manager and wrapping each answer
 * as a ResultDto through FluentResults. Reads turn entities and log value objects into DTOs with
 * the mapper extensions, and list reads count the filtered query before they sort and page it.
 * Writes first load or build the entity and then pass it to the manager, and any failed result
 * from the manager is returned as a failed ResultDto.
 */
using gardenor.lims.adminpanel.Args.MainPriceList;
using gardenor.lims.adminpanel.PagedResultToSelectTwo;
using gardenor.lims.adminpanel.Service;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FluentResults;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

namespace gardenor.lims.adminpanel.MainPriceList;

public class MainPriceListAppService(IMainPriceListManager mainPriceListManager, IServiceManager serviceManager)
    : ApplicationService, IMainPriceListAppService
{
    private readonly IMainPriceListManager MainPriceListManager = mainPriceListManager;
    private readonly IServiceManager ServiceManager = serviceManager;

    public async Task<ResultDto<MainPriceListDto>> GetAsync(Guid id)
    {

        // In FluentResults, reading Value of a failed result throws, so a failed lookup leaves as
        // an exception rather than as a failed ResultDto. The other methods that load the entity
        // this way behave the same.
        var entity = (await MainPriceListManager.GetAsync(id)).Value;
        return Result.Ok(entity.ToMainPriceListDto()).ToResultDto();
    }
    public async Task<ResultDto<MainPriceListDto>> GetMainPriceListByNameAsync(string name)
    {

        var actionResult = await MainPriceListManager.GetMainPriceListByNameAsync(name);
        if (actionResult.IsFailed) return Result.Fail<MainPriceListDto>(actionResult.Errors).ToResultDto();
        return Result.Ok<MainPriceListDto>(actionResult.Value.ToMainPriceListDto()).ToResultDto();
    }
    public async Task<ResultDto<PagedResultDto<MainPriceListDto>>> GetListAsync(MainPriceListGetListDto input)
    {

        var filteredQuery =
            (await MainPriceListManager.CreateFilteredQuery(input.Code, input.Name, input.ActiveStatus)).Value;

        // Counting before sorting and paging keeps TotalCount over all filtered rows. For example,
        // with 45 matches, SkipCount 20 and MaxResultCount 10, Items holds 10 entries and
        // TotalCount is 45.
        var totalCount = await AsyncExecuter.CountAsync(filteredQuery);
        filteredQuery = filteredQuery.ApplySorting(input.Sorting);
        filteredQuery = filteredQuery.ApplyPaging(input.SkipCount, input.MaxResultCount);

        List<MainPriceListEntity> entities = await AsyncExecuter.ToListAsync(filteredQuery);

        var pagedResult = new PagedResultDto<MainPriceListDto>
        {
            Items = entities.Select(x => x.ToMainPriceListDto()).ToList()!,
            TotalCount = totalCount
        };

        return Result.Ok(pagedResult).ToResultDto();
    }
    public async Task<ResultDto<List<SelectTwoDto<Guid>>>> GetMainPriceListsSelectTwoListAsync()
    {
        // No filter is applied here, so the list has one Id and Name pair for every row the
        // manager's queryable yields, with Name as the display text.
        var queryable = await MainPriceListManager.GetQueryableAsync();

        var result = await queryable
            .Select(c => new SelectTwoDto<Guid>(c.Id) { Text = c.Name })
            .ToListAsync();

        return Result.Ok(result).ToResultDto();
    }

    public async Task<ResultDto<PagedResultDto<MainPriceListLogDto>>> GetMainPriceListLogListAsync(MainPriceListLogGetListDto input)
    {

        var filteredQuery = (await MainPriceListManager.GetMainPriceListLogListByMainPriceListIdAsync(input.MainPriceListId)).Value;
        // Uses the same count-then-page sequence as GetListAsync, applied to the log entries of
        // the one price list given by MainPriceListId.
        var totalCount = await AsyncExecuter.CountAsync(filteredQuery);
        filteredQuery = filteredQuery.ApplySorting(input.Sorting);
        filteredQuery = filteredQuery.ApplyPaging(input.SkipCount, input.MaxResultCount);

        List<MainPriceListLogValueObject> entities = await AsyncExecuter.ToListAsync(filteredQuery);

        var pagedResult = new PagedResultDto<MainPriceListLogDto>
        {
            Items = entities.Select(x => x.ToMainPriceListLogDto()).ToList()!,
            TotalCount = totalCount
        };
        return Result.Ok(pagedResult).ToResultDto();
    }


    public async Task<ResultDto<MainPriceListDto>> CreateAsync(CreateMainPriceListDto input)
    {

        var args = new CreateMainPriceListArgs
        {
            Id = GuidGenerator.Create(),
            Code = input.Code,
            Name = input.Name,
            Note = input.Note,
            ActiveStatus = input.ActiveStatus,
        };
        var mainPriceListEntity = MainPriceListEntity.Create(args);
        var result = await MainPriceListManager.CreateAsync(mainPriceListEntity);
        if (result.IsFailed) return Result.Fail<MainPriceListDto>(result.Errors).ToResultDto();
        // ValueOrDefault is read only after the failure check, so it holds the entity the manager
        // returned.
        return Result.Ok(result.ValueOrDefault.ToMainPriceListDto()).ToResultDto();
    }

    public async Task<ResultDto<MainPriceListDto>> UpdateAsync(Guid id, UpdateMainPriceListDto input)
    {
        var entity = (await MainPriceListManager.GetAsync(id)).Value;
        // Only Name and Note reach the update. In this service, ActiveStatus changes only through
        // the activate and deactivate methods below.
        var result = await MainPriceListManager.UpdateAsync(entity, input.Name, input.Note);
        if (result.IsFailed) return Result.Fail<MainPriceListDto>(result.Errors).ToResultDto();
        return Result.Ok(result.ValueOrDefault.ToMainPriceListDto()).ToResultDto();
    }

    public async Task<ResultDto> DeactivateMainPriceListAsync(Guid id)
    {
        var entity = (await MainPriceListManager.GetAsync(id)).Value;

        var result = await MainPriceListManager.DeactivateMainPriceListAsync(entity);
        if (result.IsFailed) return Result.Fail(result.Errors).ToResultDto();
        return Result.Ok().ToResultDto();
    }
    public async Task<ResultDto> ActivateMainPriceListAsync(Guid id)
    {
        var entity = (await MainPriceListManager.GetAsync(id)).Value;

        var result = await MainPriceListManager.ActivateMainPriceListAsync(entity);
        if (result.IsFailed) return Result.Fail(result.Errors).ToResultDto();
        return Result.Ok().ToResultDto();

    }


    public async Task<ResultDto> DeleteAsync(Guid id)
    {
        // The manager call's return value is not read, so Ok is returned whenever the call
        // completes without throwing.
        await MainPriceListManager.DeleteAsync(id);
        return Result.Ok().ToResultDto();
    }

}
