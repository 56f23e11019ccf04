/*
 * Domain service over the city repository: it reads cities by id, state or country, inserts,
 * renames and deletes them, and keeps the copied state and country names on cities in step when
 * those names change. Renaming a city also publishes a CityUpdatedLocalEto on the local event bus,
 * after the repository update. Each method returns a successful Result, and repository failures
 * surface as exceptions rather than failed results.
 */
using FluentResults;
using gardenor.lims.adminpanel.LocalEventArgs.City;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.EventBus.Local;

namespace gardenor.lims.adminpanel.City;

public class CityManager : ICityManager, ITransientDependency
{
    private readonly IRepository<CityEntity, Guid> CityRepository;
    private readonly ILocalEventBus LocalEventBus;

    public CityManager(IRepository<CityEntity, Guid> cityRepository, ILocalEventBus localEventBus)
    {
        CityRepository = cityRepository;
        LocalEventBus = localEventBus;
    }

    // An unknown id throws EntityNotFoundException from the repository.
    public async Task<Result<CityEntity>> GetAsync(Guid id) => Result.Ok(await CityRepository.GetAsync(id));

    /// <summary>
    /// The returned IQueryable runs only when enumerated. A null or whitespace name skips the
    /// Contains filter, so "ab" keeps "Rabat" while "  " returns every city of the state.
    /// </summary>
    public async Task<Result<IQueryable<CityEntity>>> GetQueryableByStateIdAsync(Guid stateId, string? cityName = null)
    {
        var query = await CityRepository.GetQueryableAsync();
        return Result.Ok(query
            .Where(c => c.State.StateId == stateId)
            .WhereIf(!string.IsNullOrWhiteSpace(cityName), c => c.CityName.Contains(cityName!)));
    }

    public async Task<Result<List<CityEntity>>> GetAllByStateIdAsync(Guid stateId) =>
        Result.Ok(await CityRepository.GetListAsync(c => c.State.StateId == stateId));

    public async Task<Result<List<CityEntity>>> GetAllByCountryIdAsync(Guid countryId) =>
        Result.Ok(await CityRepository.GetListAsync(c => c.Country.CountryId == countryId));

    public async Task<Result<CityEntity>> CreateAsync(CityEntity city) =>
        Result.Ok(await CityRepository.InsertAsync(city));

    // The local event carries the new name on to the regions of the city.
    public async Task<Result<CityEntity>> UpdateAsync(CityEntity city, string cityName)
    {
        city.SetCityName(cityName);
        await CityRepository.UpdateAsync(city);
        // The event goes out after the update call, with the new name already set on the entity.
        await LocalEventBus.PublishAsync(new CityUpdatedLocalEto
        {
            TenantId = city.TenantId ?? Guid.Empty,
            CityId = city.Id,
            CityName = city.CityName
        });
        return Result.Ok(city);
    }

    public async Task<Result> UpdateCitiesStateNameAsync(Guid stateId, string stateName)
    {
        // Loads every city of the state and updates each one in turn; a state with no cities
        // changes nothing and still returns Ok.
        foreach (var city in await CityRepository.GetListAsync(c => c.State.StateId == stateId))
        {
            city.SetStateName(stateName);
            await CityRepository.UpdateAsync(city);
        }

        return Result.Ok();
    }

    public async Task<Result> UpdateCitiesCountryNameAsync(Guid countryId, string countryName)
    {
        foreach (var city in await CityRepository.GetListAsync(c => c.Country.CountryId == countryId))
        {
            city.SetCountryName(countryName);
            await CityRepository.UpdateAsync(city);
        }

        return Result.Ok();
    }

    public async Task<Result> DeleteAsync(Guid id)
    {
        // Deletes by id only, and no local event is published.
        await CityRepository.DeleteAsync(id);
        return Result.Ok();
    }
}
