/*
 * Turns nationality requests into NationalityManager calls and wraps the outcomes as ResultDto
 * values. Single-item operations load or build a NationalityEntity, let the manager validate and
 * persist it, and map success to NationalityDto through NationalityMapper. Manager errors are
 * passed through unchanged as a failed result. Listing and lookup methods take the manager's
 * queryable and shape it into paged or select-two lists.
 */
using FluentResults;
using gardenor.lims.adminpanel.Nationality;
using gardenor.lims.adminpanel.PagedResultToSelectTwo;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

namespace gardenor.lims.adminpanel.Nationality
{
    public class NationalityAppService : ApplicationService, INationalityAppService
    {
        private readonly NationalityManager NationalityManager;

        public NationalityAppService(NationalityManager nationalityManager)
        {
            NationalityManager = nationalityManager;
        }

        public async Task<ResultDto<NationalityDto>> CreateAsync(CreateUpdateNationalityDto input)
        {
            // The id is generated here before the manager sees the entity, so each create call
            // produces a new Guid even if the manager rejects it.
            NationalityEntity nationalityEntity = NationalityEntity.Create(Guid.NewGuid(), input.Name);

            Result<NationalityEntity> entity = await NationalityManager.CreateAsync(nationalityEntity);
            if (entity.IsFailed)
                return Result.Fail<NationalityDto>(entity.Errors).ToResultDto();

            return Result.Ok(entity.ValueOrDefault.ToNationalityDto()).ToResultDto();
        }

        /// <summary>
        /// Unlike the other operations, no result is returned, so the caller cannot see whether the
        /// manager succeeded.
        /// </summary>
        public async Task DeleteAsync(Guid id)
        {
            await NationalityManager.DeleteAsync(id);
        }

        public async Task<ResultDto<NationalityDto>> GetAsync(Guid id)
        {
            Result<NationalityEntity> entity = await NationalityManager.GetAsync(id);
            if (entity.IsFailed)
                return Result.Fail<NationalityDto>(entity.Errors).ToResultDto();

            return Result.Ok(entity.ValueOrDefault.ToNationalityDto()).ToResultDto();
        }

        public async Task<ResultDto<NationalityDto>> UpdateAsync(Guid id, CreateUpdateNationalityDto input)
        {
            // Loading first means a missing id fails with the errors from the manager's GetAsync
            // before any update is attempted.
            var nationalityResult = await NationalityManager.GetAsync(id);
            if (nationalityResult.IsFailed)
                return Result.Fail<NationalityDto>(nationalityResult.Errors).ToResultDto();

            NationalityEntity nationalityEntity = nationalityResult.Value;

            Result<NationalityEntity> entity = await NationalityManager.UpdateAsync(nationalityEntity,
                input.Name);

            if (entity.IsFailed)
                return Result.Fail<NationalityDto>(entity.Errors).ToResultDto();

            return Result.Ok(entity.ValueOrDefault.ToNationalityDto()).ToResultDto();
        }

        public async Task<ResultDto<PagedResultDto<NationalityDto>>> GetListAsync(NationalityGetListDto input)
        {
            // Value is read without checking the result, and FluentResults throws if the
            // filtered-query result has failed.
            var filteredQuery = (await NationalityManager.CreateFilteredQuery(input.Name)).Value;

            // The count is taken before sorting and paging so that TotalCount covers every
            // filtered row. For example, with 45 matches and a page of 10, Items holds at most 10
            // while TotalCount stays 45.
            var totalCount = await AsyncExecuter.CountAsync(filteredQuery);

            filteredQuery = filteredQuery
                .ApplySorting(input.Sorting)
                .ApplyPaging(input.SkipCount, input.MaxResultCount);

            var entities = await AsyncExecuter.ToListAsync(filteredQuery);

            return Result.Ok(
                new PagedResultDto<NationalityDto>
                {
                    Items = entities.Select(x => x.ToNationalityDto()).ToList(),
                    TotalCount = totalCount
                }).ToResultDto();
        }

        public async Task<ResultDto<List<SelectTwoDto<Guid>>>> GetNationalitiesSelectTwoListAsync()
        {
            var queryable = await NationalityManager.GetQueryableAsync();

            // Every nationality is loaded with no filter or paging, each as its id with the name
            // as Text.
            var results = await queryable.Select(c => new SelectTwoDto<Guid>(c.Id)
            {
                Text = c.Name
            }).ToListAsync();

            return Result.Ok(results).ToResultDto();
        }

        public async Task<ResultDto<CreateUpdateNationalityDto>> GetNationalityForUpdateAsync(Guid id)
        {
            Result<NationalityEntity> entity = await NationalityManager.GetAsync(id);
            if (entity.IsFailed)
                return Result.Fail<CreateUpdateNationalityDto>(entity.Errors).ToResultDto();

            return Result.Ok(entity.ValueOrDefault.ToCreateUpdateNationalityDto()).ToResultDto();
        }

        public async Task<ResultDto<PagedResultSelectDto<SelectTwoDto<Guid>>>> GetNationalityNamesForAutoCompleteAsync(string term)
        {
            var queryable = await NationalityManager.GetQueryableAsync();

            // Both sides are trimmed and lower-cased, so a term of " ARAB " matches a stored name
            // "Arab" as a substring.
            var matchingQuery = queryable.Where(x => x.Name.Trim().ToLower().Contains(term.Trim().ToLower()));

            // ToList runs synchronously here, unlike the async execution used by the other queries
            // in this class.
            List<SelectTwoDto<Guid>> results = matchingQuery.Select(c => new SelectTwoDto<Guid>(c.Id)
            {
                Text = c.Name
            }).ToList();

            // TotalCount equals the number of returned items because no paging is applied to the
            // matches.
            PagedResultSelectDto<SelectTwoDto<Guid>> pagedResult = new PagedResultSelectDto<SelectTwoDto<Guid>>
            {
                Results = results,
                TotalCount = results.Count
            };
            return Result.Ok(pagedResult).ToResultDto();
        }
    }
}
