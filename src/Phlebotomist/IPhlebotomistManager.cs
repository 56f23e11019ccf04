/*
 * Domain contract for phlebotomists: fetch by id, open queries or queries filtered by name and
 * user id, single and bulk insert, and delete.
 */
using FluentResults;

namespace gardenor.lims.adminpanel.Phlebotomist;

public interface IPhlebotomistManager
{
    Task<Result<PhlebotomistEntity>> GetAsync(Guid id);

    Task<Result<IQueryable<PhlebotomistEntity>>> CreateFilteredQuery(string? name, Guid? userId);

    Task<IQueryable<PhlebotomistEntity>> GetQueryableAsync();

    Task<Result<PhlebotomistEntity>> CreateAsync(PhlebotomistEntity phlebotomist);

    Task<Result> CreateManyAsync(List<PhlebotomistEntity> phlebotomists);

    Task<Result> DeleteAsync(Guid id);
}
