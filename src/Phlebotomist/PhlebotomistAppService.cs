/*
 * Application service that turns phlebotomist create, read, list, delete and lookup requests into
 * calls on the injected manager, and wraps the outcomes as FluentResults converted to ResultDto.
 * Creation builds entities with IDs from GuidGenerator before handing them to the manager, and
 * reads map entities to DTOs through ToPhlebotomistDto. The list endpoint counts the filtered
 * query before sorting and paging it, so the total reflects all matches. The lookup methods
 * project the manager's queryable straight to id/text pairs or user IDs and run it with EF Core's
 * ToListAsync.
 */
#nullable enable
using gardenor.lims.adminpanel.PagedResultToSelectTwo;
using System;
using System.Collections.Generic;
using System.Linq;
using FluentResults;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Domain.Repositories;
using System.Threading.Tasks;

namespace gardenor.lims.adminpanel.Phlebotomist;

public class PhlebotomistAppService(
    IPhlebotomistManager phlebotomistManager) : adminpanelAppService, IPhlebotomistAppService
{
    private readonly IPhlebotomistManager PhlebotomistManager = phlebotomistManager;

    public async Task<ResultDto<PhlebotomistDto>> CreateAsync(CreatePhlebotomistDto input)
    {
        PhlebotomistEntity phlebotomist = PhlebotomistEntity.Create(GuidGenerator.Create(),
                                                                    input.Name,
                                                                    input.UserId);

        var result = await PhlebotomistManager.CreateAsync(phlebotomist);

        // A failed manager result passes on its errors, retyped as a PhlebotomistDto result, so no
        // entity is mapped.
        if (result.IsFailed)
            return Result.Fail<PhlebotomistDto>(result.Errors).ToResultDto();

        return Result.Ok(result.Value.ToPhlebotomistDto())
                     .ToResultDto();
    }

    public async Task<ResultDto> CreateManyAsync(List<CreatePhlebotomistDto> input)
    {
        List<PhlebotomistEntity> entities = [];

        // Each input gets its own fresh Guid from GuidGenerator; an empty input list yields an
        // empty entity list.
        entities.AddRange(input.Select(phlebotomist => PhlebotomistEntity.Create(GuidGenerator.Create(),
                                                                                 phlebotomist.Name,
                                                                                 phlebotomist.UserId)));

        await PhlebotomistManager.CreateManyAsync(entities);

        return Result.Ok().ToResultDto();
    }

    public async Task<ResultDto<PhlebotomistDto>> GetAsync(Guid id)
    {
        var result = await PhlebotomistManager.GetAsync(id);

        if (result.IsFailed)
            return Result.Fail<PhlebotomistDto>(result.Errors).ToResultDto();

        return Result.Ok(result.Value.ToPhlebotomistDto())
            .ToResultDto();
    }

    public async Task<ResultDto<PagedResultDto<PhlebotomistDto>>> GetListAsync(PhlebotomistGetListDto input)
    {
        var filteredQuery = (await PhlebotomistManager.CreateFilteredQuery(input.Name, input.UserId)).Value;

        // Counting happens before paging; e.g. 25 matches with SkipCount 20 and MaxResultCount 10
        // gives TotalCount 25 and 5 items.
        var totalCount = await AsyncExecuter.CountAsync(filteredQuery);

        filteredQuery = filteredQuery.ApplySorting(input.Sorting)
                                     .ApplyPaging(input.SkipCount, input.MaxResultCount);

        var entities = await AsyncExecuter.ToListAsync(filteredQuery);

        var result = new PagedResultDto<PhlebotomistDto>
        {
            Items = entities.Select(x => x.ToPhlebotomistDto()).ToList(),
            TotalCount = totalCount
        };

        return Result.Ok(result).ToResultDto();
    }

    public async Task DeleteAsync(Guid id)
    {
        await PhlebotomistManager.DeleteAsync(id);
    }

    #region ⚡️ AutoComplete / SelectTwo For Phlebotomist

    public async Task<ResultDto<PagedResultSelectDto<SelectTwoDto<Guid>>>> GetPhlebotomistForAutoCompleteAsync(string term)
    {
        var queryable = await PhlebotomistManager.GetQueryableAsync();

        // Matching ignores case and surrounding whitespace on both sides; e.g. term " ANN "
        // matches Name "Joanne". Every match is loaded, so the count passed below equals the list
        // size.
        var query = queryable.Where(t => t.Name.Trim().ToLower().Contains(term.Trim().ToLower()))
                             .Select(t => new SelectTwoDto<Guid>(t.Id)
                             {
                                 Text = t.Name
                             });

        var entities = await query.ToListAsync();

        return Result.Ok(new PagedResultSelectDto<SelectTwoDto<Guid>>(entities.Count(), entities))
                     .ToResultDto();
    }

    public async Task<ResultDto<List<SelectTwoDto<Guid>>>> GetPhlebotomistSelectTwoListAsync()
    {
        var queryable = await PhlebotomistManager.GetQueryableAsync();

        var query = queryable.Select(t => new SelectTwoDto<Guid>(t.Id)
        {
            Text = t.Name
        });

        var entities = await query.ToListAsync();

        return Result.Ok(entities).ToResultDto();
    }

    public async Task<ResultDto<List<Guid>>> GetPhlebotomistUserIdListAsync()
    {
        var queryable = await PhlebotomistManager.GetQueryableAsync();

        // One entry per phlebotomist row, so a UserId held by several rows appears more than once.
        var query = queryable.Select(p => p.UserId);

        var entities = await query.ToListAsync();

        return Result.Ok(entities).ToResultDto();
    }

    #endregion
}
