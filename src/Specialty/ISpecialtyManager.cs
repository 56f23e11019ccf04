/*
 * Domain operations on specialties: fetch by id, name-filtered or raw queries, insert, rename, and
 * delete by id.
 */
using FluentResults;

namespace gardenor.lims.adminpanel.Specialty;

public interface ISpecialtyManager
{
    Task<Result<SpecialtyEntity>> GetAsync(Guid id);

    /// <summary>
    /// A null name is allowed.
    /// </summary>
    Task<Result<IQueryable<SpecialtyEntity>>> CreateFilteredQuery(string? name);

    Task<IQueryable<SpecialtyEntity>> GetQueryableAsync();

    Task<Result<SpecialtyEntity>> CreateAsync(SpecialtyEntity specialty);

    Task<Result<SpecialtyEntity>> UpdateAsync(SpecialtyEntity specialty, string name);

    Task<Result> DeleteAsync(Guid id);
}
