/*
 * Application service for specialties that delegates lookups, filtering, creation, updates and
 * deletion to ISpecialtyManager and wraps results in ResultDto via FluentResults. Listing builds a
 * filtered query, counts it, then sorts and pages it before mapping rows with SpecialtyMapper.
 * Create and update pass manager failures back as failed results, while the single-item lookups
 * read the manager's Value directly.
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
using Volo.Abp.Domain.Repositories;

namespace gardenor.lims.adminpanel.Specialty
{
    public class SpecialtyAppService : ApplicationService, ISpecialtyAppService
    {
        private readonly ISpecialtyManager SpecialtyManager;
        public SpecialtyAppService(ISpecialtyManager doctorSpecialtyManager)
        {
            SpecialtyManager = doctorSpecialtyManager;
        }
        /// <summary>
        /// Reading Value on a failed FluentResults result throws, so a failed lookup surfaces as an
        /// exception rather than as a failed ResultDto.
        /// </summary>
        public async Task<ResultDto<SpecialtyDto>> GetAsync(Guid id)
        {
            var entity = await SpecialtyManager.GetAsync(id);

            return ResultDtoExtensions.ToResultDto(Result.Ok(entity.Value.ToSpecialtyDto()));
        }
        /// <summary>
        /// The count runs before sorting and paging, so totalCount covers the whole filtered set:
        /// with 45 matches and MaxResultCount 10, totalCount is 45 while at most 10 items come
        /// back.
        /// </summary>
        public async Task<ResultDto<PagedResultDto<SpecialtyDto>>> GetListAsync(SpecialtyGetListDto input)
        {
            var entityResult = await SpecialtyManager.CreateFilteredQuery(input.Name);
            var filteredQuery = entityResult.Value;

            var totalCount = await AsyncExecuter.CountAsync(filteredQuery);
            filteredQuery = filteredQuery.ApplySorting(input.Sorting);
            filteredQuery = filteredQuery.ApplyPaging(input.SkipCount,input.MaxResultCount); 
            var entities = await AsyncExecuter.ToListAsync(filteredQuery);
            return Result.Ok(new PagedResultDto<SpecialtyDto>(totalCount, entities.Select(x => x.ToSpecialtyDto()).ToList())).ToResultDto();
        }

        /// <summary>
        /// The projection to Id and Text runs inside the query, and no filter or paging is applied
        /// here, so the full queryable is returned.
        /// </summary>
        public async Task<ResultDto<List<SelectTwoDto<Guid>>>> GetSpecialtiesSelectTwoListAsync()
        {
            var query = await SpecialtyManager.GetQueryableAsync();
            var selectTwoList = await query.Select(c => new SelectTwoDto<Guid> { Text = c.Name, Id = c.Id }).ToListAsync();
            return Result.Ok(selectTwoList).ToResultDto();
        }
        /// <summary>
        /// The id comes from ABP's GuidGenerator before the manager sees the entity; ValueOrDefault
        /// is read only after IsFailed has been checked.
        /// </summary>
        public async Task<ResultDto<SpecialtyDto>> CreateAsync(CreateSpecialtyDto input)
        {
            var doctorSpecialtyEntity = SpecialtyEntity.Create(GuidGenerator.Create(),input.Name);
            Result<SpecialtyEntity> entity = await SpecialtyManager.CreateAsync(doctorSpecialtyEntity);

            if (entity.IsFailed)
                return Result.Fail<SpecialtyDto>(entity.Errors).ToResultDto();

            return Result.Ok(entity.ValueOrDefault.ToSpecialtyDto()).ToResultDto();
        }

        public async Task<ResultDto<SpecialtyDto>> UpdateAsync(Guid id, UpdateSpecialtyDto input)
        {
            // Like GetAsync, this reads Value directly, so a failed lookup throws before
            // UpdateAsync is called.
            var doctorSpecialtyEntity = (await SpecialtyManager.GetAsync(id)).Value;
            var entity = await SpecialtyManager.UpdateAsync(doctorSpecialtyEntity, input.Name);
            if (entity.IsFailed)
                return Result.Fail<SpecialtyDto>(entity.Errors).ToResultDto();

            return Result.Ok(entity.ValueOrDefault.ToSpecialtyDto()).ToResultDto();
        }
        public async Task DeleteAsync(Guid id)
        {
            await SpecialtyManager.DeleteAsync(id);
        }
    }

    /// <summary>
    /// Copies only Id and Name into SpecialtyDto.
    /// </summary>
    public static class SpecialtyMapper
    {
        public static SpecialtyDto ToSpecialtyDto(this SpecialtyEntity source)
        {
            return new SpecialtyDto(source.Id, source.Name);
        }
    }
}
