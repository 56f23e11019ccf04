/*
 * Domain service over the state repository: it queries and lists a country's states, and inserts,
 * renames and deletes them. A state rename is saved first and then raises StateUpdatedLocalEto. A
 * country rename comes through UpdateStatesCountryNameAsync, which rewrites the copied name in
 * each state of that country. Successes are always Result.Ok; repository errors propagate as
 * exceptions.
 */
using FluentResults;
using gardenor.lims.adminpanel.LocalEventArgs.State;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.EventBus.Local;

namespace gardenor.lims.adminpanel.State;

public class StateManager : IStateManager, ITransientDependency
{
    private readonly IRepository<StateEntity, Guid> StateRepository;
    private readonly ILocalEventBus LocalEventBus;

    public StateManager(IRepository<StateEntity, Guid> stateRepository, ILocalEventBus localEventBus)
    {
        StateRepository = stateRepository;
        LocalEventBus = localEventBus;
    }

    // An unknown id throws EntityNotFoundException from the repository.
    public async Task<Result<StateEntity>> GetAsync(Guid id) => Result.Ok(await StateRepository.GetAsync(id));

    /// <summary>
    /// The country filter always applies; stateName filters by substring only when it is not null
    /// or whitespace.
    /// </summary>
    public async Task<Result<IQueryable<StateEntity>>> GetQueryableByCountryIdAsync(Guid countryId, string? stateName)
    {
        var query = await StateRepository.GetQueryableAsync();
        return Result.Ok(query
            .Where(s => s.Country.CountryId == countryId)
            .WhereIf(!string.IsNullOrWhiteSpace(stateName), s => s.StateName.Contains(stateName!)));
    }

    public async Task<Result<List<StateEntity>>> GetAllByCountryIdAsync(Guid countryId) =>
        Result.Ok(await StateRepository.GetListAsync(s => s.Country.CountryId == countryId));

    public async Task<Result<StateEntity>> CreateAsync(StateEntity state) =>
        Result.Ok(await StateRepository.InsertAsync(state));

    // The local event carries the new name on to the cities and regions of the state.
    public async Task<Result<StateEntity>> UpdateAsync(StateEntity state, string stateName)
    {
        state.SetStateName(stateName);
        await StateRepository.UpdateAsync(state);
        // A state with no tenant sends Guid.Empty as its TenantId.
        await LocalEventBus.PublishAsync(new StateUpdatedLocalEto
        {
            TenantId = state.TenantId ?? Guid.Empty,
            StateId = state.Id,
            StateName = state.StateName
        });
        return Result.Ok(state);
    }

    public async Task<Result> UpdateStatesCountryNameAsync(Guid countryId, string countryName)
    {
        // Saves every state of the country even if its copy already had this name. It raises no
        // event, so no handler learns of this change from here.
        foreach (var state in await StateRepository.GetListAsync(s => s.Country.CountryId == countryId))
        {
            state.SetCountryName(countryName);
            await StateRepository.UpdateAsync(state);
        }

        return Result.Ok();
    }

    public async Task<Result> DeleteAsync(Guid id)
    {
        // Deletes without raising any local event.
        await StateRepository.DeleteAsync(id);
        return Result.Ok();
    }
}
