/*
 * Contract of the domain service for additional info types, implemented by
 * AdditionalInfoTypeManager.
 */
using FluentResults;
using gardenor.lims.adminpanel.Args.AdditionalInfoType;

namespace gardenor.lims.adminpanel.AdditionalInfoType;

public interface IAdditionalInfoTypeManager
{
    Task<Result<AdditionalInfoTypeEntity>> GetAsync(Guid id);

    Task<Result<IQueryable<AdditionalInfoTypeEntity>>> CreateFilteredQuery(AdditionalInfoTypeCreateFilteredQueryArgs args);

    /// <summary>
    /// The only read here that is not wrapped in a Result; the implementation ignores entityType
    /// and returns every type.
    /// </summary>
    Task<IQueryable<AdditionalInfoTypeEntity>> GetQueryableAsync(string entityType);

    Task<Result<AdditionalInfoTypeEntity>> CreateAsync(AdditionalInfoTypeEntity additionalInfoType);

    Task<Result<AdditionalInfoTypeEntity>> UpdateAsync(AdditionalInfoTypeEntity additionalInfoType, UpdateAdditionalInfoTypeArgs args);
}
