/*
 * Serves country lookups, paged listing, dropdown options and create, update and delete calls, and
 * returns ResultDto-wrapped values. Work is delegated to the injected country manager, and
 * entities are turned into CountryDto with ToCountryDto. When the manager reports failure, its
 * errors are passed back as a failed result instead of an exception. Listing gets a query filtered
 * by name from the manager, counts it, then sorts and pages it before loading one page.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Repositories;
using gardenor.lims.adminpanel.Country;
using Volo.Abp.EventBus.Distributed;
using System.Collections.Generic;
using gardenor.lims.adminpanel.PagedResultToSelectTwo;
using gardenor.lims.adminpanel.Localization;
using Microsoft.EntityFrameworkCore;
using FluentResults.Extensions;
using FluentResults;
namespace gardenor.lims.adminpanel.Country;

public class CountryAppService : ApplicationService, ICountryAppService
{
    private readonly ICountryManager CountryManager;
    private readonly IDistributedEventBus DistributedEventBus;

    public CountryAppService(ICountryManager countryManager, IDistributedEventBus distributedEventBus)
    {
        CountryManager = countryManager;
    }

    public async Task<ResultDto<CountryDto>> GetAsync(Guid id)
    {
        Result<CountryEntity> entity = await CountryManager.GetAsync(id);

        if (entity.IsFailed) return Result.Fail<CountryDto>(entity.Errors).ToResultDto();

        return Result.Ok(entity.Value.ToCountryDto()).ToResultDto();
    }

    public async Task<ResultDto<PagedResultDto<CountryDto>>> GetListAsync(CountryGetListDto input)
    {
        IQueryable<CountryEntity> filteredQuery = (await CountryManager.CreateFilteredQuery(input.CountryName)).Value;

        // The count is taken before paging, so with 7 matches and MaxResultCount 5 the result
        // reports 7 in total but holds 5 items.
        int totalCount = await AsyncExecuter.CountAsync(filteredQuery);

        filteredQuery = filteredQuery
            .ApplySorting(input.Sorting);

        filteredQuery = filteredQuery
            .ApplyPaging(input.SkipCount, input.MaxResultCount);

        List<CountryEntity> entities = await AsyncExecuter.ToListAsync(filteredQuery);

        PagedResultDto<CountryDto> outputList = new PagedResultDto<CountryDto>(
            totalCount,
            entities.Select(x => x.ToCountryDto()).ToList()
        );

        return Result.Ok(outputList).ToResultDto();
    }

    public async Task<ResultDto<List<SelectTwoDto<Guid>>>> GetCountriesSelectTwoList()
    {
        // No filter is applied here, so the dropdown gets one id and name pair for every country
        // the manager's query returns, projected inside the query.
        IQueryable<CountryEntity> queryable = await CountryManager.GetQueryableAsync();

        var entities = await queryable.Select(c => new SelectTwoDto<Guid>(c.Id)
        {
            Text = c.CountryName
        }).ToListAsync();

        return Result.Ok(entities).ToResultDto();
    }
    public async Task<ResultDto<CountryDto>> CreateAsync(CreateCountryDto input)
    {
        // A new country carries only a generated id and the given name. Duplicate or other checks
        // are left to the manager's CreateAsync.
        CountryEntity countryEntity = CountryEntity.Create(
            GuidGenerator.Create(),
            input.CountryName);

        Result<CountryEntity> entity = await CountryManager.CreateAsync(countryEntity);

        if (entity.IsFailed) return Result.Fail<CountryDto>(entity.Errors).ToResultDto();

        return Result.Ok(entity.ValueOrDefault.ToCountryDto()).ToResultDto();
    }

    public async Task<ResultDto<CountryDto>> UpdateAsync(Guid id, UpdateCountryDto input)
    {
        // The existing country is fetched first, so an unknown id ends here with the manager's
        // errors and no update call.
        var countryResult = await CountryManager.GetAsync(id);
        if (countryResult.IsFailed) return Result.Fail<CountryDto>(countryResult.Errors).ToResultDto();

        CountryEntity countryEntity = countryResult.Value;

        Result<CountryEntity> entity = await CountryManager.UpdateAsync(countryEntity, input.CountryName);

        if (entity.IsFailed) return Result.Fail<CountryDto>(entity.Errors).ToResultDto();

        return Result.Ok(entity.ValueOrDefault.ToCountryDto()).ToResultDto();
    }

    /// <summary>
    /// Nothing is returned to the caller. Whatever the manager's delete reports isn't looked at
    /// here.
    /// </summary>
    public async Task DeleteAsync(Guid id)
    {
        await CountryManager.DeleteAsync(id);
    }

}
