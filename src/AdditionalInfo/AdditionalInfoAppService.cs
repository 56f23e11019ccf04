/*
 * Serves additional-info records to callers: fetch one by id, page through records filtered by
 * entity type id, list id/value pairs for a select-two dropdown, and create a new record. Every
 * operation gets its data from IAdditionalInfoManager, which returns FluentResults results. A
 * failed manager result is returned as a failed result DTO carrying the manager's errors.
 * Successful entities are turned into DTOs through ToAdditionalInfoDto.
 */
using FluentResults;
using gardenor.lims.adminpanel.Args.AdditionalInfo;
using gardenor.lims.adminpanel.PagedResultToSelectTwo;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

namespace gardenor.lims.adminpanel.AdditionalInfo;

public class AdditionalInfoAppService : ApplicationService, IAdditionalInfoAppService
{
    private readonly IAdditionalInfoManager AdditionalInfoManager;

    public AdditionalInfoAppService(IAdditionalInfoManager additionalInfoManager)
    {
        AdditionalInfoManager = additionalInfoManager;
    }

    /// <summary>
    /// When the manager reports failure, its errors are passed through unchanged; only a successful
    /// lookup is mapped to a DTO.
    /// </summary>
    public async Task<ResultDto<AdditionalInfoDto>> GetAsync(Guid id)
    {
        var entity = await AdditionalInfoManager.GetAsync(id);
        if (entity.IsFailed)
            return Result.Fail<AdditionalInfoDto>(entity.Errors).ToResultDto();

        return Result.Ok(entity.Value.ToAdditionalInfoDto()).ToResultDto();
    }

    public async Task<ResultDto<PagedResultDto<AdditionalInfoDto>>> GetListAsync(AdditionalInfoGetListDto input)
    {
        var filteredQuery = (await AdditionalInfoManager.CreateFilteredQueryAsync(input.EntityTypeId)).Value;
        // The count is taken before sorting and paging, so TotalCount covers every matching row.
        // For example, with 45 matches, SkipCount 20 and MaxResultCount 10, TotalCount is 45 and
        // Items holds rows 21 to 30.
        var totalCount = await AsyncExecuter.CountAsync(filteredQuery);

        filteredQuery = filteredQuery.ApplySorting(input.Sorting);
        filteredQuery = filteredQuery.ApplyPaging(input.SkipCount, input.MaxResultCount);

        var entities = await AsyncExecuter.ToListAsync(filteredQuery);

        var pagedResult = new PagedResultDto<AdditionalInfoDto>
        {
            Items = entities.Select(x => x.ToAdditionalInfoDto()).ToList(),
            TotalCount = totalCount
        };

        return Result.Ok(pagedResult).ToResultDto();
    }

    /// <summary>
    /// Applies no filter, so every record the manager's queryable exposes becomes an option, with
    /// its id as the value and AdditionalInfoValue as the text.
    /// </summary>
    public async Task<ResultDto<List<SelectTwoDto<Guid>>>> GetAdditionalInfoSelectTwoListAsync()
    {
        var queryable = await AdditionalInfoManager.GetQueryableAsync();

        // The projection comes before ToListAsync, so it is part of the query and whole entities
        // are not materialised.
        var list = await queryable
            .Select(c => new SelectTwoDto<Guid>(c.Id) { Text = c.AdditionalInfoValue })
            .ToListAsync();

        return Result.Ok(list).ToResultDto();
    }

    public async Task<ResultDto<AdditionalInfoDto>> CreateAsync(CreateAdditionalInfoDto input)
    {
        // The id is generated here by GuidGenerator rather than taken from the input. Every other
        // field is copied from the input as it is.
        var createAdditionalInfoArgs = new CreateAdditionalInfoArgs
        {
            Id = GuidGenerator.Create(),
            AdditionalInfoValue = input.AdditionalInfoValue,
            EntityType = input.EntityType,
            EntityTypeId = input.EntityTypeId,
            AdditionalInfoTypeId = input.AdditionalInfoTypeId,
            AdditionalInfoTypeName = input.AdditionalInfoTypeName,
            ValidationRegex = input.ValidationRegex,
            Obligatoriness = input.Obligatoriness
        };

        // The entity is built in memory first and only persisted by the manager call that follows.
        var additionalInfoEntity = AdditionalInfoEntity.Create(createAdditionalInfoArgs);

        var entity = await AdditionalInfoManager.CreateAsync(additionalInfoEntity);
        if (entity.IsFailed)
            return Result.Fail<AdditionalInfoDto>(entity.Errors).ToResultDto();

        return Result.Ok(entity.ValueOrDefault.ToAdditionalInfoDto()).ToResultDto();
    }
}
