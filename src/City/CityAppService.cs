/*
 * Serves city lookups, paged listing, dropdown options and create, update and delete calls, and
 * wraps each returned value in a ResultDto. Each method hands the lookup, checks and storage to
 * the injected city manager. Each method that returns a city turns the entity into a CityDto with
 * ToCityDto. When a manager call reports failure, its errors are copied into a failed result
 * rather than thrown. Update first loads the entity through the same GetAsync path that reads use,
 * so a missing id stops before any change.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Repositories;
using gardenor.lims.adminpanel.City;
using System.Collections.Generic;
using gardenor.lims.adminpanel.PagedResultToSelectTwo;
using Microsoft.EntityFrameworkCore;
using FluentResults.Extensions;
using FluentResults;
namespace gardenor.lims.adminpanel.City;

public class CityAppService : ApplicationService, ICityAppService
{
    private readonly ICityManager CityManager;

    public CityAppService(ICityManager cityManager)
    {
        CityManager = cityManager;
    }

    public async Task<ResultDto<CityDto>> GetAsync(Guid id)
    {
        Result<CityEntity> entity = await CityManager.GetAsync(id);

        if (entity.IsFailed) return Result.Fail<CityDto>(entity.Errors).ToResultDto();

        return Result.Ok(entity.Value.ToCityDto()).ToResultDto();
    }

    public async Task<ResultDto<PagedResultDto<CityDto>>> GetListAsync(CityGetListDto input)
    {

        IQueryable<CityEntity> filteredQuery =
            (await CityManager.GetQueryableByStateIdAsync(input.StateId, input.CityName)).Value;

        // The count is taken before sorting and paging, so TotalCount covers every match. For
        // example, 45 matches with SkipCount 20 and MaxResultCount 10 give TotalCount 45 and 10
        // items.
        int totalCount = await AsyncExecuter.CountAsync(filteredQuery);

        filteredQuery = filteredQuery
            .ApplySorting(input.Sorting);

        filteredQuery = filteredQuery
            .ApplyPaging(input.SkipCount, input.MaxResultCount);

        List<CityEntity> entities = await AsyncExecuter.ToListAsync(filteredQuery);

        PagedResultDto<CityDto> outputList = new PagedResultDto<CityDto>(
            totalCount,
            entities.Select(x => x.ToCityDto()).ToList()
        );

        return Result.Ok(outputList).ToResultDto();
    }
    public async Task<ResultDto<List<SelectTwoDto<Guid>>>> GetCitiesSelectTwoListByStateIdAsync(Guid stateId)
    {
        Result<IQueryable<CityEntity>> result = await CityManager.GetQueryableByStateIdAsync(stateId);

        IQueryable<CityEntity> queryable = result.Value;

        // The projection runs inside the query, so only the id and city name are fetched for each
        // city in the state.
        var entities = await queryable.Select(t => new SelectTwoDto<Guid>(t.Id)
        {
            Text = t.CityName,
        }).ToListAsync();
        
        return Result.Ok(entities).ToResultDto();
    }
    public async Task<ResultDto<CityDto>> CreateAsync(CreateCityDto input)
    {

        // The id is made here with GuidGenerator before the manager sees the entity. The state and
        // country names come from the input as given.
        CityEntity cityEntity = CityEntity.Create(
            GuidGenerator.Create(),
            input.CityName,
            input.StateId,
            input.StateName,
            input.CountryId,
            input.CountryName);

        Result<CityEntity> entity = await CityManager.CreateAsync(cityEntity);

        if (entity.IsFailed) return Result.Fail<CityDto>(entity.Errors).ToResultDto();

        return Result.Ok(entity.ValueOrDefault.ToCityDto()).ToResultDto();
    }

    public async Task<ResultDto<CityDto>> UpdateAsync(Guid id, UpdateCityDto input)
    {
        // The city is loaded first, so an unknown id returns the manager's errors without
        // attempting an update. Only CityName is passed on, so state and country stay unchanged.
        Result<CityEntity> cityResult = await CityManager.GetAsync(id);

        if (cityResult.IsFailed) return Result.Fail<CityDto>(cityResult.Errors).ToResultDto();

        Result<CityEntity> entity = await CityManager.UpdateAsync(
            cityResult.Value,
            input.CityName);

        if (entity.IsFailed) return Result.Fail<CityDto>(entity.Errors).ToResultDto();

        return Result.Ok(entity.Value.ToCityDto()).ToResultDto();
    }

    public async Task DeleteAsync(Guid id)
    {
        await CityManager.DeleteAsync(id);
    }
}
