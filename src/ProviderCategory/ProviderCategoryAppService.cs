/*
 * Exposes provider category operations as application-service calls that pass storage and lookups
 * to an injected provider category manager. Every call except deletion wraps its outcome in a
 * ResultDto. Entities returned by the manager become DTOs through the mapper extensions. Manager
 * failures are passed on by copying their errors into a failed result of the DTO type. Query
 * methods get an IQueryable from the manager and shape it into paged lists or select-two items.
 */
using FluentResults;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using gardenor.lims.adminpanel.PagedResultToSelectTwo;

namespace gardenor.lims.adminpanel.ProviderCategory;

public class ProviderCategoryAppService : ApplicationService, IProviderCategoryAppService
{
    private readonly IProviderCategoryManager ProviderCategoryManager;

    public ProviderCategoryAppService(IProviderCategoryManager providerCategoryManager)
    {
        ProviderCategoryManager = providerCategoryManager;
    }
    public async Task<ResultDto<ProviderCategoryDto>> CreateAsync(CreateUpdateProviderCategoryDto input)
    {
        // A fresh Guid is assigned here, so the caller never chooses the Id; only Name is taken
        // from the input.
        ProviderCategoryEntity providerCategoryEntity = ProviderCategoryEntity.Create(Guid.NewGuid(), input.Name);
        Result<ProviderCategoryEntity> entity = await ProviderCategoryManager.CreateAsync(providerCategoryEntity);

        // Failure errors are copied into a failed ResultDto of ProviderCategoryDto, so callers see
        // the manager's messages instead of a mapped entity.
        if (entity.IsFailed) return Result.Fail<ProviderCategoryDto>(entity.Errors).ToResultDto();
        return Result.Ok(entity.ValueOrDefault.ToProviderCategoryDto()).ToResultDto();
    }
    public async Task DeleteAsync(Guid id)
    {
        await ProviderCategoryManager.DeleteAsync(id);
    }
    public async Task<ResultDto<ProviderCategoryDto>> GetAsync(Guid id)
    { 
        Result<ProviderCategoryEntity> entity = await ProviderCategoryManager.GetAsync(id);
        if (entity.IsFailed) return Result.Fail<ProviderCategoryDto>(entity.Errors).ToResultDto();
        return Result.Ok<ProviderCategoryDto>(entity.ValueOrDefault.ToProviderCategoryDto())
            .ToResultDto();
    }
    public async Task<ResultDto<ProviderCategoryDto>> GetDefaultProviderCategoryAsync()
    {

        // Looks up the category by the exact name "System Default Category". If several rows share
        // that name, the first one found is returned, and if none match, the "Default Category Not
        // Found" failure is returned.
        var category = await (await ProviderCategoryManager.GetQueryableAsync()).FirstOrDefaultAsync(x => string.Equals(x.Name, "System Default Category"));

        if (category is null)
            return Result.Fail<ProviderCategoryDto>("Default Category Not Found").ToResultDto();

        return Result.Ok(category.ToProviderCategoryDto()).ToResultDto();
    }
    public async Task<ResultDto<ProviderCategoryDto>> UpdateAsync(Guid id, CreateUpdateProviderCategoryDto input)
    {
        // Loads the existing entity first, so a missing id returns the manager's failure before
        // any update is attempted.
        Result<ProviderCategoryEntity> providerCategoryResult = await ProviderCategoryManager.GetAsync(id);
        if (providerCategoryResult.IsFailed) return Result.Fail<ProviderCategoryDto>(providerCategoryResult.Errors).ToResultDto();
        Result<ProviderCategoryEntity> entity = await ProviderCategoryManager.UpdateAsync(providerCategoryResult.Value, input.Name);
        if (entity.IsFailed) return Result.Fail<ProviderCategoryDto>(entity.Errors).ToResultDto();
        return Result.Ok(entity.ValueOrDefault.ToProviderCategoryDto()).ToResultDto();
    }
    public async Task<ResultDto<PagedResultDto<ProviderCategoryDto>>> GetListAsync(ProviderCategoryGetListDto input)
    {
        var filteredQuery = (await ProviderCategoryManager.CreateFilteredQuery(input.Name)).Value;
        // Counting before sorting and paging makes TotalCount cover every filtered row. For
        // example, with 45 matches, SkipCount 20 and MaxResultCount 10, Items holds 10 entries
        // while TotalCount stays 45.
        var totalCount = await AsyncExecuter.CountAsync(filteredQuery);
        filteredQuery = filteredQuery.ApplySorting(input.Sorting);
        filteredQuery = filteredQuery.ApplyPaging(input.SkipCount, input.MaxResultCount);


        var entities = await AsyncExecuter.ToListAsync(filteredQuery);
        return Result.Ok(new PagedResultDto<ProviderCategoryDto>
        {
            Items = entities.Select(x => x.ToProviderCategoryDto()).ToList(),
            TotalCount = totalCount
        }).ToResultDto();
    }

    /// <summary>
    /// Returns every category unfiltered, mapping Id to the item's id and Name to its Text.
    /// </summary>
    public async Task<ResultDto<List<SelectTwoDto<Guid>>>> GetProviderCategoriesSelectTwoListAsync()
    {
        var categoriesQuery = await ProviderCategoryManager.GetQueryableAsync();
        var categories = await categoriesQuery
            .Select(c => new SelectTwoDto<Guid>(c.Id) { Text = c.Name })
            .ToListAsync();
        return Result.Ok(categories).ToResultDto();
    }

    public async Task<ResultDto<CreateUpdateProviderCategoryDto>> GetProviderCategoryForUpdateAsync(Guid id)
    {
        Result<ProviderCategoryEntity> entity = await ProviderCategoryManager.GetAsync(id);
        if (entity.IsFailed)
            return Result.Fail<CreateUpdateProviderCategoryDto>(entity.Errors).ToResultDto();
        return Result.Ok(entity.ValueOrDefault.ToCreateUpdateProviderCategoryDto()).ToResultDto();
    }

    public async Task<ResultDto<PagedResultSelectDto<SelectTwoDto<Guid>>>> GetProviderCategoryNamesForAutoCompleteAsync(string term)
    {
        var providerCategoryNamesQuery = await ProviderCategoryManager.GetQueryableAsync();
        // Both sides are trimmed and lower-cased, so the term " Lab " becomes "lab" and matches
        // "Clinical LAB" as a substring.
        providerCategoryNamesQuery = providerCategoryNamesQuery.Where(x => x.Name.Trim().ToLower().Contains(term.Trim().ToLower()));
        var results = providerCategoryNamesQuery.Select(p => new SelectTwoDto<Guid>(p.Id)
            { Text = p.Name }).ToList();
        // TotalCount equals the number of matches returned, since no paging is applied.
        var response = new PagedResultSelectDto<SelectTwoDto<Guid>>
        {
            Results = results,
            TotalCount = results.Count
        };
        return ResultDtoExtensions.ToResultDto(Result.Ok(response));
    }
}
