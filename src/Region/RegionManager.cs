/*
 * Domain service over the region repository. It reads regions by id, city, state or country,
 * inserts and deletes them, and changes their names. Both name-change paths end in
 * SaveAndPublishAsync, which saves the region before raising the local event, so a failed save
 * raises nothing. Renames of a city, state or country go through UpdateRegionsAsync, which finds
 * the affected regions by the parent's id and rewrites their copied name. No method returns a
 * failed Result; repository errors propagate as exceptions.
 */
using System.Linq.Expressions;
using FluentResults;
using gardenor.lims.adminpanel.LocalEventArgs.Region;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.EventBus.Local;

namespace gardenor.lims.adminpanel.Region;

/// <summary>
/// Every change to a region's names raises RegionUpdatedLocalEto, so the records that copy a
/// region's names (branches, organizations, doctors, insurance providers, patients) follow renames
/// of the region and of its city, state and country.
/// </summary>
public class RegionManager : IRegionManager, ITransientDependency
{
    private readonly IRepository<RegionEntity, Guid> RegionRepository;
    private readonly ILocalEventBus LocalEventBus;

    public RegionManager(IRepository<RegionEntity, Guid> regionRepository, ILocalEventBus localEventBus)
    {
        RegionRepository = regionRepository;
        LocalEventBus = localEventBus;
    }

    // An unknown id throws EntityNotFoundException from the repository.
    public async Task<Result<RegionEntity>> GetAsync(Guid id) => Result.Ok(await RegionRepository.GetAsync(id));

    /// <summary>
    /// The city filter always applies. The name filter applies only when regionName is not blank,
    /// and it matches as a substring. With regionName set to "  ", every region of the city is
    /// returned.
    /// </summary>
    public async Task<Result<IQueryable<RegionEntity>>> GetQueryableByCityIdAsync(Guid cityId, string? regionName = null)
    {
        var query = await RegionRepository.GetQueryableAsync();
        return Result.Ok(query
            .Where(r => r.City.CityId == cityId)
            .WhereIf(!string.IsNullOrWhiteSpace(regionName), r => r.RegionName.Contains(regionName!)));
    }

    public Task<IQueryable<RegionEntity>> GetQueryableAsync() => RegionRepository.GetQueryableAsync();

    public async Task<Result<List<RegionEntity>>> GetAllByCityIdAsync(Guid cityId) =>
        Result.Ok(await RegionRepository.GetListAsync(r => r.City.CityId == cityId));

    public async Task<Result<List<RegionEntity>>> GetAllByStateIdAsync(Guid stateId) =>
        Result.Ok(await RegionRepository.GetListAsync(r => r.State.StateId == stateId));

    public async Task<Result<List<RegionEntity>>> GetAllByCountryIdAsync(Guid countryId) =>
        Result.Ok(await RegionRepository.GetListAsync(r => r.Country.CountryId == countryId));

    public async Task<Result<RegionEntity>> CreateAsync(RegionEntity region) =>
        Result.Ok(await RegionRepository.InsertAsync(region));

    /// <summary>
    /// Saves and publishes even when regionName equals the current name, unlike the bulk rename
    /// path in UpdateRegionsAsync.
    /// </summary>
    public async Task<Result<RegionEntity>> UpdateAsync(RegionEntity region, string regionName)
    {
        region.SetRegionName(regionName);
        await SaveAndPublishAsync(region);
        return Result.Ok(region);
    }

    public Task<Result> UpdateRegionsCityNameAsync(Guid cityId, string cityName) =>
        UpdateRegionsAsync(r => r.City.CityId == cityId, r => r.SetCityName(cityName));

    public Task<Result> UpdateRegionsStateNameAsync(Guid stateId, string stateName) =>
        UpdateRegionsAsync(r => r.State.StateId == stateId, r => r.SetStateName(stateName));

    public Task<Result> UpdateRegionsCountryNameAsync(Guid countryId, string countryName) =>
        UpdateRegionsAsync(r => r.Country.CountryId == countryId, r => r.SetCountryName(countryName));

    /// <summary>
    /// Deletes without raising any local event.
    /// </summary>
    public async Task<Result> DeleteAsync(Guid id)
    {
        await RegionRepository.DeleteAsync(id);
        return Result.Ok();
    }

    private async Task<Result> UpdateRegionsAsync(Expression<Func<RegionEntity, bool>> predicate, Action<RegionEntity> update)
    {
        // Example: renaming city C to the name it already has yields an equal City value, so that
        // region is neither saved nor announced. With a new name, the region is saved and one
        // event is raised for it.
        foreach (var region in await RegionRepository.GetListAsync(predicate))
        {
            // Only a region whose names change is saved and announced; the parts compare by value.
            var before = (region.City, region.State, region.Country);
            update(region);
            if (before != (region.City, region.State, region.Country))
            {
                await SaveAndPublishAsync(region);
            }
        }

        return Result.Ok();
    }

    /// <summary>
    /// The save comes first, so the event is raised only after UpdateAsync returns. The event
    /// carries all four current names, and a region without a tenant sends Guid.Empty as its
    /// TenantId.
    /// </summary>
    private async Task SaveAndPublishAsync(RegionEntity region)
    {
        await RegionRepository.UpdateAsync(region);
        await LocalEventBus.PublishAsync(new RegionUpdatedLocalEto
        {
            TenantId = region.TenantId ?? Guid.Empty,
            RegionId = region.Id,
            RegionName = region.RegionName,
            CityName = region.City.CityName,
            StateName = region.State.StateName,
            CountryName = region.Country.CountryName
        });
    }
}
