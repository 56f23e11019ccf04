/*
 * Exposes identity-type create, read, update, delete, paged listing and dropdown lookups, passing
 * every read and write to IdentityTypeManager. Single-entity methods copy a failed manager
 * result's errors into a failed result of the DTO type, or on success map the entity through
 * IdentityTypeMapper, then convert with ToResultDto. Listing and lookup methods take a queryable
 * from the manager and shape it themselves. UpdateAsync loads the entity before handing it to the
 * manager, so an unknown id fails at the load step.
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

namespace gardenor.lims.adminpanel.IdentityType;

public class IdentityTypeAppService : ApplicationService, IIdentityTypeAppService
{
    private readonly IdentityTypeManager IdentityTypeManager;
    public IdentityTypeAppService(IdentityTypeManager identityTypeManager)
    {
        IdentityTypeManager = identityTypeManager;
    }

    public async Task<ResultDto<IdentityTypeDto>> CreateAsync(CreateUpdateIdentityTypeDto input)
    {
        // The id is generated here rather than by the manager, so each call yields a new entity
        // even for a repeated name unless the manager's CreateAsync rejects it.
        var identityTypeEntity = IdentityTypeEntity.Create(
            id: Guid.NewGuid(),
            name: input.Name
        );


        var entity = await IdentityTypeManager.CreateAsync(identityTypeEntity);

        if (entity.IsFailed)
        {
            return Result.Fail<IdentityTypeDto>(entity.Errors)
                         .ToResultDto();
        }


        return Result.Ok<IdentityTypeDto>(entity.ValueOrDefault.ToIdentityTypeDto())
                     .ToResultDto();
    }

    /// <summary>
    /// Any result value the manager's DeleteAsync produces is discarded, so only exceptions reach
    /// the caller.
    /// </summary>
    public async Task DeleteAsync(Guid id)
    {
        await IdentityTypeManager.DeleteAsync(id);
    }


    public async Task<ResultDto<IdentityTypeDto>> GetAsync(Guid id)
    {
        var entity = await IdentityTypeManager.GetAsync(id);

        if (entity.IsFailed)
        {
            return Result.Fail<IdentityTypeDto>(entity.Errors).ToResultDto();
        }

        return Result.Ok(entity.ValueOrDefault.ToIdentityTypeDto())
                        .ToResultDto();
    }

    public async Task<ResultDto<IdentityTypeDto>> UpdateAsync(Guid id, CreateUpdateIdentityTypeDto input)
    {

        var identityTypeResult = await IdentityTypeManager.GetAsync(id);

        if (identityTypeResult.IsFailed)
        {
            return Result.Fail<IdentityTypeDto>(identityTypeResult.Errors).ToResultDto();
        }

        // Value is safe here because the failed case has already returned above; errors from this
        // second step are reported the same way as a failed load.
        var entity = await IdentityTypeManager.UpdateAsync(identityTypeResult.Value, input.Name);

        if (entity.IsFailed)
        {
            return Result.Fail<IdentityTypeDto>(entity.Errors)
                         .ToResultDto();
        }


        return Result.Ok<IdentityTypeDto>(entity.ValueOrDefault.ToIdentityTypeDto())
                     .ToResultDto();
    }

    public async Task<ResultDto<PagedResultDto<IdentityTypeDto>>> GetListAsync(IdentityTypeGetListDto input)
    {
        var query = (await IdentityTypeManager.CreateFilteredQuery(input.Name)).Value;

        // Get the total count before pagination
        var totalCount = await AsyncExecuter.CountAsync(query);

        // Apply sorting and pagination
        query = query.ApplySorting(input.Sorting);
        // With 25 matches, SkipCount 20 and MaxResultCount 10, the page holds 5 items while
        // TotalCount stays 25, because it was counted before paging.
        query = query.ApplyPaging(input.SkipCount, input.MaxResultCount);

        // Execute the query
        var entities = await AsyncExecuter.ToListAsync(query);

        // Map the results
        var pagedResult = new PagedResultDto<IdentityTypeDto>
        {
            Items = entities.Select(x => x.ToIdentityTypeDto()).ToList(),
            TotalCount = totalCount
        };

        return Result.Ok(pagedResult).ToResultDto();
    }


    public async  Task<ResultDto<List<SelectTwoDto<Guid>>>> GetIdentityTypesSelectTwoListAsync()
    {
        var query = await IdentityTypeManager.GetQueryableAsync();

        // The projection and ToListAsync run as one database query over every identity type, with
        // no filter or paging, returning Id and Name pairs.
        var result = await query.Select(c => new SelectTwoDto<Guid>(c.Id)
        {
            Text=c.Name,
        }).ToListAsync();
        return Result.Ok(result).ToResultDto();
    }

    public async Task<ResultDto<CreateUpdateIdentityTypeDto>> GetIdentityTypeForUpdateAsync(Guid id)
    {
        var entity = await IdentityTypeManager.GetAsync(id);

        if (entity.IsFailed)
        {
            return Result.Fail<CreateUpdateIdentityTypeDto>(entity.Errors).ToResultDto();
        }

        return Result.Ok(entity.ValueOrDefault.ToCreateUpdateIdentityTypeDto()).ToResultDto();
    }

    public async Task<ResultDto<PagedResultSelectDto<SelectTwoDto<Guid>>>> GetIdentityTypeNamesForAutoCompleteAsync(string term)
    {
        var query =await IdentityTypeManager.GetQueryableAsync();
        // Both sides are trimmed and lowercased, so the match is a case-insensitive substring
        // test; a term of " ID " matches a name "National Id Card". TotalCount equals the number
        // of matches because nothing is paged.
        var results = query
            .Where(x => x.Name.Trim().ToLower().Contains(term.Trim().ToLower()))
            .Select(x => new SelectTwoDto<Guid>(x.Id) {Text=x.Name})
            .ToList();
        var result = new PagedResultSelectDto<SelectTwoDto<Guid>>()
        {
            Results = results,
            TotalCount = results.Count,
        };

        return Result.Ok(result).ToResultDto();
    }
}
