/*
 * Domain operations on states, most scoped by country: queries and lists by country id, insert,
 * rename, rewriting the copied country name in every state of a country, and delete.
 */
using FluentResults;

namespace gardenor.lims.adminpanel.State;

public interface IStateManager
{
    Task<Result<StateEntity>> GetAsync(Guid id);

    Task<Result<IQueryable<StateEntity>>> GetQueryableByCountryIdAsync(Guid countryId, string? stateName);

    Task<Result<List<StateEntity>>> GetAllByCountryIdAsync(Guid countryId);

    Task<Result<StateEntity>> CreateAsync(StateEntity state);

    Task<Result<StateEntity>> UpdateAsync(StateEntity state, string stateName);

    Task<Result> UpdateStatesCountryNameAsync(Guid countryId, string countryName);

    Task<Result> DeleteAsync(Guid id);
}
