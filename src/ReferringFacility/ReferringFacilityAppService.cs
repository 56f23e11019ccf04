/*
 * Exposes referring facilities to callers by passing every read and write to the injected facility
 * manager and converting entities to DTOs through the mapper extension. Manager calls return
 * FluentResults results. Failures are copied into a failed result and wrapped with ToResultDto, as
 * successes are, so errors from these results reach the caller as data. Listing builds a filtered
 * query from the manager, counts it, then sorts and pages it before loading the rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FluentResults;
using gardenor.lims.adminpanel.Args.ReferringFacility;
using gardenor.lims.adminpanel.PagedResultToSelectTwo;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

namespace gardenor.lims.adminpanel.ReferringFacility
{
    public class ReferringFacilityAppService : ApplicationService, IReferringFacilityAppService
    {
        private readonly IReferringFacilityManager _referringFacilityManager;

        public ReferringFacilityAppService(IReferringFacilityManager referringFacilityManager)
        {
            _referringFacilityManager = referringFacilityManager;
        }
        /// <summary>
        /// Errors from the manager's lookup are passed through unchanged; only a successful value
        /// is mapped to a DTO.
        /// </summary>
        public async Task<ResultDto<ReferringFacilityDto>> GetAsync(Guid id)
        {
            var result = await _referringFacilityManager.GetAsync(id);
            if (result.IsFailed)
            {
                return Result.Fail<ReferringFacilityDto>(result.Errors).ToResultDto();
            }
            return Result.Ok(result.ValueOrDefault.ToReferringFacilityDto()).ToResultDto();
        }

        public async Task<ResultDto<PagedResultDto<ReferringFacilityDto>>> GetListAsync(GetListReferringFacilityDto input)
        {
            var query = (await _referringFacilityManager.CreateFilteredQuery(input.ToReferringFacilityCreateFilteredQueryArgs())).Value;

            // The count is taken before sorting and paging so TotalCount covers the whole filtered
            // set. With 45 matches, SkipCount 20 and MaxResultCount 10, Items holds matches 21 to
            // 30 while TotalCount stays 45.
            var totalCount = await AsyncExecuter.CountAsync(query);

            query = query.ApplySorting(input.Sorting);
            query = query.ApplyPaging(input.SkipCount, input.MaxResultCount);

            var entities = await AsyncExecuter.ToListAsync(query);
            return Result.Ok(new PagedResultDto<ReferringFacilityDto>
            {
                Items = entities.Select(x => x.ToReferringFacilityDto()).ToList(),
                TotalCount = totalCount
            }).ToResultDto();
        }

        public async Task<ResultDto<List<SelectTwoDto<Guid>>>> GetReferringFacilitySelectTwoListAsync()
        {
            // No filter is applied, so every facility, active or not, becomes an option whose
            // value is its id and whose text is its name.
            var list = (await _referringFacilityManager.GetQueryableAsync())
                .Select(x => new SelectTwoDto<Guid>(x.Id) { Text = x.Name }).ToList();
            return Result.Ok(list).ToResultDto();
        }

        public async Task<ResultDto<ReferringFacilityDto>> CreateAsync(ReferringFacilityDto input)
        {
            // The new id comes from GuidGenerator; the caller's DTO supplies only the name,
            // address and active flag.
            var referringFacilityEntity = ReferringFacilityEntity.Create(GuidGenerator.Create(), input.Name,input.Address, input.IsActive);
            
            var entity = await _referringFacilityManager.CreateAsync(referringFacilityEntity);
            
            if (entity.IsFailed)
            {
                return Result.Fail<ReferringFacilityDto>(entity.Errors).ToResultDto();
            }
            return Result.Ok(entity.ValueOrDefault.ToReferringFacilityDto()).ToResultDto();
        }

        public async Task<ResultDto<ReferringFacilityDto>> UpdateAsync(Guid id, UpdateReferringFacilityArgs input)
        {
            try
            {
                // The facility is loaded first so a missing one returns the manager's errors
                // instead of reaching UpdateAsync.
                var referringFacilityResult = await _referringFacilityManager.GetAsync(id);
                if (referringFacilityResult.IsFailed)
                    return Result.Fail<ReferringFacilityDto>(referringFacilityResult.Errors).ToResultDto();
            
                var entity = await _referringFacilityManager.UpdateAsync(referringFacilityResult.Value, input);
            
                if (entity.IsFailed)
                    return Result.Fail<ReferringFacilityDto>(entity.Errors).ToResultDto();
            
                return Result.Ok(entity.Value.ToReferringFacilityDto()).ToResultDto();
            }
            catch (Exception e)
            {
                // Only thrown exceptions land here, not failed results. They are written to the
                // console and rethrown without wrapping, which keeps the original stack trace.
                Console.WriteLine(e);
                throw;
            }
        }

        public async Task DeleteAsync(Guid id)
        {
            await _referringFacilityManager.DeleteAsync(id);
        }
    }
}
