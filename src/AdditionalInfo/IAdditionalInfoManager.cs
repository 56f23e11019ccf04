/*
 * Contract of the domain service for additional info fields, implemented by AdditionalInfoManager.
 */
using FluentResults;
using gardenor.lims.adminpanel.Args.AdditionalInfo;

namespace gardenor.lims.adminpanel.AdditionalInfo;

public interface IAdditionalInfoManager
{
    Task<Result<AdditionalInfoEntity>> GetAsync(Guid id);

    Task<Result<IQueryable<AdditionalInfoEntity>>> CreateFilteredQueryAsync(Guid entityTypeId);

    /// <summary>
    /// The only read here that is not wrapped in a Result.
    /// </summary>
    Task<IQueryable<AdditionalInfoEntity>> GetQueryableAsync();

    Task<Result<IEnumerable<AdditionalInfoEntity>>> GetListByAdditionalInfoTypeIdAsync(Guid additionalInfoTypeId);

    Task<Result<AdditionalInfoEntity>> CreateAsync(AdditionalInfoEntity additionalInfo);

    Task<Result<List<AdditionalInfoEntity>>> CreateManyAsync(List<AdditionalInfoEntity> additionalInfos);

    /// <summary>
    /// args holds one obligatoriness per kind of record; the implementation picks the one that
    /// matches the field's EntityType.
    /// </summary>
    Task<Result<AdditionalInfoEntity>> UpdateAsync(AdditionalInfoEntity additionalInfo, UpdateAdditionalInfoArgs args);

    Task<Result> DeleteManyAsync(List<AdditionalInfoEntity> additionalInfos);
}
