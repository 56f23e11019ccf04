/*
 * Serves state records to callers as result-wrapped DTOs, leaving storage and business checks to
 * the state manager and mapping entities through the state mapper. Reads get an IQueryable from
 * the manager, count it, then sort and page it before running it. Writes build or fetch an entity
 * and pass it to the manager. A failed manager result becomes a failed ResultDto that carries the
 * manager's errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using FluentResults;
using gardenor.lims.adminpanel.PagedResultToSelectTwo;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

namespace gardenor.lims.adminpanel.State;

public class StateAppService : ApplicationService, IStateAppService
{
    private readonly IStateManager StateManager;

    public StateAppService(IStateManager stateManager)
    {
       StateManager = stateManager;
    }


    public async Task<ResultDto<StateDto>> GetAsync(Guid id)
    {
        var entity = await StateManager.GetAsync(id);
        // Wraps the mapped entity in a successful FluentResults result and converts it to the
        // ResultDto shape returned to callers.
        return Result.Ok(StateMapper.ToStateDto(entity.Value)).ToResultDto();
    }

    public async Task<ResultDto<PagedResultDto<StateDto>>> GetListAsync(StateGetListDto input)
    {
        var queryableResult = await StateManager.GetQueryableByCountryIdAsync(input.CountryId, input.StateName);
        var filteredQuery = queryableResult.Value;

        // The count runs before sorting and paging so TotalCount reports every matching state, not
        // just the current page. For example, 45 matches with SkipCount 20 and MaxResultCount 10
        // give 10 items and a total of 45.
        var totalCount = await AsyncExecuter.CountAsync(filteredQuery);
        // Sorting is applied before paging so that each page is cut from the ordered sequence.
        filteredQuery = filteredQuery.ApplySorting(input.Sorting);
        filteredQuery = filteredQuery.ApplyPaging(input.SkipCount, input.MaxResultCount);
        var entities = await AsyncExecuter.ToListAsync(filteredQuery);

        var dtolist = new PagedResultDto<StateDto>
        {
            Items = entities.Select(x => x.ToStateDto()).ToList(),
            TotalCount = totalCount
        };

        return Result.Ok(dtolist).ToResultDto();
    }

    public async Task<ResultDto<List<SelectTwoDto<Guid>>>> GetStatesSelectTwoListByCountryIdAsync(Guid countryId)
    {
        // Passes null for the state-name argument, so only the country id is given to the
        // manager's query. The projection to id and display text then runs through EF Core's
        // ToListAsync.
        var StateQueryResult = await StateManager.GetQueryableByCountryIdAsync(countryId, null);
        var stateQuery = StateQueryResult.Value;
        var result = await stateQuery
            .Select(t => new SelectTwoDto<Guid>(t.Id) { Text = t.StateName }).ToListAsync();

        return Result.Ok(result).ToResultDto();
    }

    public async Task<ResultDto<StateDto>> CreateAsync(CreateStateDto input)
    {
        var stateEntity = StateEntity.Create(
            GuidGenerator.Create(),
            input.StateName,
            input.CountryId,
            input.CountryName);

        // The manager decides whether the new entity is accepted, and its errors are passed
        // through unchanged.
        var entity = await StateManager.CreateAsync(stateEntity);

        if (entity.IsFailed)
            return Result.Fail<StateDto>(entity.Errors).ToResultDto();

        return Result.Ok(entity.ValueOrDefault.ToStateDto()).ToResultDto();
    }

    public async Task<ResultDto<StateDto>> UpdateAsync(Guid id, UpdateStateDto input)
    {
        // The current entity is loaded first because the manager's update takes the entity itself
        // together with the new name.
        var stateEntity = (await StateManager.GetAsync(id)).Value;

        // Only the state name is handed to the update, so the country id and name are not changed
        // here.
        var entity = await StateManager.UpdateAsync(stateEntity, input.StateName);

        if (entity.IsFailed)
            return Result.Fail<StateDto>(entity.Errors).ToResultDto();

        return Result.Ok(entity.Value.ToStateDto()).ToResultDto();
    }

    public async Task DeleteAsync(Guid id)
    {
        await StateManager.DeleteAsync(id);
    }
}
