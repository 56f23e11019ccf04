/*
 * Serves tag records as result-wrapped DTOs: the tag manager owns queries, creation, renaming and
 * deletion, and the tag mapper turns entities into DTOs. The list call gets a name-filtered query
 * from the manager, counts it, then sorts and pages it before it runs. Writes pass an entity to
 * the manager and return its errors as a failed ResultDto when it fails.
 */
using FluentResults;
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

namespace gardenor.lims.adminpanel.Tag;

public class TagAppService : ApplicationService, ITagAppService
{
    private readonly ITagManager TagManager;

    public TagAppService(ITagManager tagManager)
    {
        TagManager = tagManager;
    }


    public async Task<ResultDto<TagDto>> GetAsync(Guid id)
    {
        var entity = await TagManager.GetAsync(id);
        return Result.Ok(TagMapper.ToTagDto(entity.Value)).ToResultDto();
    }


    public async Task<ResultDto<PagedResultDto<TagDto>>> GetListAsync(TagGetListDto input)
    {
        // The manager returns a result whose Value is the query, with the input.Name filter
        // already applied.
        var filteredQuery = (await TagManager.CreateFilteredQuery(input.Name))
            .Value;
        // The count runs before sorting and paging so TotalCount covers every matching tag. For
        // example, 7 matches with SkipCount 5 and MaxResultCount 5 give a page of 2 items and a
        // TotalCount of 7.
        var totalCount = await AsyncExecuter.CountAsync(filteredQuery);
        filteredQuery = filteredQuery.ApplySorting(input.Sorting);
        filteredQuery = filteredQuery.ApplyPaging(input.SkipCount, input.MaxResultCount);
        var entities = await AsyncExecuter.ToListAsync(filteredQuery);


        var dtolist = new PagedResultDto<TagDto>
        {
            Items = entities.Select(x => x.ToTagDto()).ToList(),
            TotalCount = totalCount
        };

        return Result.Ok(dtolist).ToResultDto();
    }

    public async Task<ResultDto<List<SelectTwoDto<Guid>>>> GetTagsSelectTwoList()
    {
        // This query gets no name filter, sorting or paging, so every tag the manager's query
        // exposes comes back as an id and display-text pair.
        var tagQuery = await TagManager.GetQueryableAsync();
        var result = await tagQuery
            .Select(c => new SelectTwoDto<Guid>(c.Id) { Text = c.Name }).ToListAsync();

        return Result.Ok(result).ToResultDto();
    }

    public async Task<ResultDto<TagDto>> CreateAsync(CreateTagDto input)
    {
        // GuidGenerator from the ApplicationService base supplies the new id before the manager
        // sees the entity.
        var tagEntity = TagEntity.Create(
            GuidGenerator.Create(), 
            input.Name);

        var entity = await TagManager.CreateAsync(tagEntity);

        if (entity.IsFailed)
            return Result.Fail<TagDto>(entity.Errors).ToResultDto();

        return Result.Ok(entity.ValueOrDefault.ToTagDto()).ToResultDto();
    }



    public async Task<ResultDto<TagDto>> UpdateAsync(Guid id, UpdateTagDto input)
    {
        // The entity is fetched first because the manager's update takes it together with the new
        // name.
        var tagEntity = (await TagManager.GetAsync(id)).Value;

        var entity = await TagManager.UpdateAsync(tagEntity, input.Name);

        if (entity.IsFailed)
            return Result.Fail<TagDto>(entity.Errors).ToResultDto();

        return Result.Ok(entity.ValueOrDefault.ToTagDto()).ToResultDto();
    }


    public async Task DeleteAsync(Guid id)
    {
        await TagManager.DeleteAsync(id);
    }
}
