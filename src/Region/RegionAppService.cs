/*
 * Exposes region reads and writes as an application service, delegating lookups and persistence to
 * the injected region manager and mapping entities to RegionDto through RegionMapper. Each
 * result-returning method turns a FluentResults result into a ResultDto, so manager failures reach
 * the caller as error lists rather than exceptions. The list and select-list reads take a
 * queryable from the manager and count, sort, page or project it here before running it.
 */
using Microsoft.AspNetCore.Authorization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Application.Dtos;
using gardenor.lims.adminpanel.Permissions;
using gardenor.lims.adminpanel.Localization;
using Microsoft.Extensions.Logging;
using Volo.Abp.Application.Services;
using Volo.Abp.Uow;
using FluentResults;
using Volo.Abp.Guids;
using Microsoft.Extensions.Localization;
using gardenor.lims.adminpanel.PagedResultToSelectTwo;

namespace gardenor.lims.adminpanel.Region
{
    public class RegionAppService : ApplicationService, IRegionAppService
    {
        private readonly IRegionManager RegionManager;

        public RegionAppService(IRegionManager regionManager)
        {
            RegionManager = regionManager;
        }

        public async Task<ResultDto<RegionDto>> GetAsync(Guid id)
        {
            // A failed lookup, such as an unknown id, is returned with the manager's errors, and
            // nothing is mapped.
            var result = await RegionManager.GetAsync(id);
            if (result.IsFailed)
                return Result.Fail<RegionDto>(result.Errors).ToResultDto();

            return Result.Ok(RegionMapper.ToRegionDto(result.Value)).ToResultDto();
        }

        public async Task<ResultDto<PagedResultDto<RegionDto>>> GetListAsync(RegionGetListDto input)
        {
            var filteredQuery = (await RegionManager.GetQueryableByCityIdAsync(input.CityId, input.RegionName)).Value;

            // Counting before sorting and paging keeps TotalCount at the size of the whole
            // filtered set: with 45 matches, SkipCount 20 and MaxResultCount 10, Items holds 10
            // rows and TotalCount is 45.
            var totalCount = await AsyncExecuter.CountAsync(filteredQuery);

            // Sorting comes before paging so that page boundaries follow the requested order.
            filteredQuery = filteredQuery.ApplySorting(input.Sorting);
            filteredQuery = filteredQuery.ApplyPaging(input.SkipCount, input.MaxResultCount);

            var entities = await AsyncExecuter.ToListAsync(filteredQuery);

            PagedResultDto<RegionDto> pagedResultDto = new()
            {
                Items = entities.Select(x => x.ToRegionDto()).ToList(),
                TotalCount = totalCount
            };


            return Result.Ok(pagedResultDto).ToResultDto();
        }

        public async Task<ResultDto<List<SelectTwoDto<Guid>>>> GetRegionsSelectTwoListByCityIdAsync(Guid cityId)
        {
            var query = (await RegionManager.GetQueryableByCityIdAsync(cityId)).Value;
            // The projection is part of the query, so each select option is shaped from just Id
            // and RegionName.
            var resultItems = await query.Select(t => new SelectTwoDto<Guid>(t.Id) { Text = t.RegionName }).ToListAsync();

            return Result.Ok(resultItems).ToResultDto();
        }

        public async Task<ResultDto<RegionDto>> GetRegionByNameAsync(string name)
        {
            var query = await RegionManager.GetQueryableAsync();
            // Only the first region whose name equals the argument is returned, and when none
            // matches a fixed "Region Not Found" error is returned.
            var region = await query.FirstOrDefaultAsync(x => string.Equals(name, x.RegionName));
            if (region == null)
                return Result.Fail<RegionDto>("Region Not Found").ToResultDto();
            return Result.Ok(region.ToRegionDto()).ToResultDto();
        }

        public async Task<ResultDto<RegionDto>> CreateAsync(CreateRegionDto input)
        {
            // The id comes from the base class's GuidGenerator, so the entity has its identity
            // before the manager stores it.
            RegionEntity regionEntity = RegionEntity.Create(GuidGenerator.Create(),
                input.RegionName, input.CityId, input.CityName, input.StateId,
                input.StateName, input.CountryId, input.CountryName);

            var entity = await RegionManager.CreateAsync(regionEntity);

            if (entity.IsFailed)
                return Result.Fail<RegionDto>(entity.Errors).ToResultDto();

            return Result.Ok(entity.ValueOrDefault.ToRegionDto()).ToResultDto();
        }

        public async Task<ResultDto<RegionDto>> UpdateAsync(Guid id, UpdateRegionDto input)
        {
            var regionResult = await RegionManager.GetAsync(id);
            if (regionResult.IsFailed)
                return Result.Fail<RegionDto>(regionResult.Errors).ToResultDto();

            // Only RegionName is taken from the input, and the manager updates the entity loaded
            // above, so an unknown id fails before this call.
            var entity = await RegionManager.UpdateAsync(regionResult.Value, input.RegionName);

            if (entity.IsFailed)
                return Result.Fail<RegionDto>(entity.Errors).ToResultDto();

            return Result.Ok(entity.ValueOrDefault.ToRegionDto()).ToResultDto();
        }

        public async Task DeleteAsync(Guid id)
        {
            await RegionManager.DeleteAsync(id);
        }
    }
}
