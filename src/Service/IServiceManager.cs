/*
 * Domain operations on services: lookups by id or code, filtered and raw queries, a
 * profile-eligibility check, and create, update and delete, one or many by id.
 */
using FluentResults;
using gardenor.lims.adminpanel.Args.Service;

namespace gardenor.lims.adminpanel.Service;

public interface IServiceManager
{
    Task<Result<ServiceEntity>> GetAsync(Guid id);

    /// <summary>
    /// The result's value is nullable, so callers must handle null.
    /// </summary>
    Task<Result<ServiceEntity?>> GetByCodeAsync(string code);

    Task<Result<bool>> CheckIfServiceCanBeProfileAsync(Guid serviceId);

    Task<Result<IQueryable<ServiceEntity>>> CreateFilteredQuery(ServiceCreateFilteredQueryArgs args);

    Task<IQueryable<ServiceEntity>> GetQueryableAsync();

    Task<Result<ServiceEntity>> CreateAsync(ServiceEntity service);

    Task<Result<ServiceEntity>> UpdateAsync(ServiceEntity service, UpdateServiceArgs args);

    Task<Result> DeleteAsync(Guid id);

    Task<Result> DeleteManyAsync(List<Guid> ids);
}
