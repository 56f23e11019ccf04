/*
 * Handles a local city-updated event by copying the new city name into the regions that point at
 * that city. ProcessEventAsync asks the region manager for the regions with the event's city id.
 * It calls the bulk rename only when at least one region is found, and logs only when the rename
 * succeeds. GetScopeInformation adds the event's tenant and city ids to the base class's scope
 * entries.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using gardenor.lims.adminpanel.LocalEventArgs.City;
using gardenor.lims.adminpanel.Region;
using gardenor.lims.EventBus;

namespace gardenor.lims.adminpanel.City;

public class CityUpdatedLocalEventHandler : LocalEventHandlerBase<CityUpdatedLocalEventHandler, CityUpdatedLocalEto>
{
    private readonly IRegionManager RegionManager;

    public CityUpdatedLocalEventHandler(IRegionManager regionManager)
    {
        RegionManager = regionManager;
    }

    public override async Task ProcessEventAsync(CityUpdatedLocalEto eventData, string tenantName)
    {
        List<RegionEntity> regions = (await RegionManager.GetAllByCityIdAsync(eventData.CityId)).ValueOrDefault;

        // With no matching regions, the rename call is skipped entirely.
        if (regions.Any())
        {
            FluentResults.Result result =
                await RegionManager.UpdateRegionsCityNameAsync(eventData.CityId, eventData.CityName);

            if (result.IsSuccess)
            {
                Logger.LogInformation("Regions City Name Updated Successfully, Service : {service}, Method : {method}",
                    nameof(CityUpdatedLocalEventHandler),
                    nameof(HandleEventAsync));
            }
        }
    }

    protected override Dictionary<string, string?> GetScopeInformation(CityUpdatedLocalEto eventData)
    {
        Dictionary<string, string?> scopeInformation = base.GetScopeInformation(eventData);
        // Dictionary.Add throws if the base entries already hold a "TenantId" or "CityId" key.
        scopeInformation.Add("TenantId", eventData.TenantId.ToString());
        scopeInformation.Add("CityId", eventData.CityId.ToString());
        return scopeInformation;
    }
}
