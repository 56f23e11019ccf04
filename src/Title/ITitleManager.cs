/*
 * Domain operations on titles that return FluentResults outcomes; UpdateAsync takes only a new
 * name, so a title's code stays as it was set at creation.
 */
using FluentResults;

namespace gardenor.lims.adminpanel.Title;

public interface ITitleManager
{
    Task<Result<TitleEntity>> GetAsync(Guid id);

    Task<Result<TitleEntity>> GetByCodeAsync(string code);

    Task<Result<IQueryable<TitleEntity>>> CreateFilteredQuery(string? name);

    Task<IQueryable<TitleEntity>> GetQueryableAsync();

    Task<Result<TitleEntity>> CreateAsync(TitleEntity title);

    Task<Result<TitleEntity>> UpdateAsync(TitleEntity title, string name);

    Task<Result> DeleteAsync(Guid id);
}
