/*
 * Domain-level tag operations that return FluentResults outcomes; the two query methods hand back
 * queries that callers still filter, sort, page and run.
 */
using FluentResults;

namespace gardenor.lims.adminpanel.Tag;

public interface ITagManager
{
    Task<Result<TagEntity>> GetAsync(Guid id);

    Task<Result<IQueryable<TagEntity>>> CreateFilteredQuery(string? name);

    Task<IQueryable<TagEntity>> GetQueryableAsync();

    Task<Result<TagEntity>> CreateAsync(TagEntity tag);

    Task<Result<TagEntity>> UpdateAsync(TagEntity tag, string name);

    Task<Result> DeleteAsync(Guid id);
}
