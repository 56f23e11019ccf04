/*
 * Domain service over the country repository: it reads, filters, inserts, renames and deletes
 * countries. Renaming updates the entity and then publishes a CountryUpdatedLocalEto on the local
 * event bus. Every method returns a successful Result and lets repository exceptions propagate,
 * except GetQueryableAsync, which hands back the raw queryable.
 */
using FluentResults;
using gardenor.lims.adminpanel.LocalEventArgs.Country;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.EventBus.Local;

namespace gardenor.lims.adminpanel.Country;

public class CountryManager : ICountryManager, ITransientDependency
{
    private readonly IRepository<CountryEntity, Guid> CountryRepository;
    private readonly ILocalEventBus LocalEventBus;

    public CountryManager(IRepository<CountryEntity, Guid> countryRepository, ILocalEventBus localEventBus)
    {
        CountryRepository = countryRepository;
        LocalEventBus = localEventBus;
    }

    // An unknown id throws EntityNotFoundException from the repository.
    public async Task<Result<CountryEntity>> GetAsync(Guid id) => Result.Ok(await CountryRepository.GetAsync(id));

    /// <summary>
    /// A null, empty or whitespace name leaves the query unfiltered, and the filter runs only when
    /// the query is enumerated.
    /// </summary>
    public async Task<Result<IQueryable<CountryEntity>>> CreateFilteredQuery(string? countryName)
    {
        var query = await CountryRepository.GetQueryableAsync();
        return Result.Ok(query.WhereIf(!string.IsNullOrWhiteSpace(countryName), c => c.CountryName.Contains(countryName!)));
    }

    public Task<IQueryable<CountryEntity>> GetQueryableAsync() => CountryRepository.GetQueryableAsync();

    public async Task<Result<CountryEntity>> CreateAsync(CountryEntity country) =>
        Result.Ok(await CountryRepository.InsertAsync(country));

    // The local event carries the new name on to the states, cities and regions of the country.
    public async Task<Result<CountryEntity>> UpdateAsync(CountryEntity country, string countryName)
    {
        country.SetCountryName(countryName);
        await CountryRepository.UpdateAsync(country);
        await LocalEventBus.PublishAsync(new CountryUpdatedLocalEto
        {
            TenantId = country.TenantId ?? Guid.Empty,
            CountryId = country.Id,
            CountryName = country.CountryName
        });
        return Result.Ok(country);
    }

    public async Task<Result> DeleteAsync(Guid id)
    {
        // Deletes by id only, and no local event is published.
        await CountryRepository.DeleteAsync(id);
        return Result.Ok();
    }
}
