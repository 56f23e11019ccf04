/*
 * Applies a changed service price on a main price list to the coverage-plan services that hold
 * that service under that list. The affected plan ids are gathered for the list and service pair
 * before the manager updates the price. The ids are then passed to CoveragePlanServiceGlabSync for
 * reconciliation, all inside one unit of work.
 */
using gardenor.lims.adminpanel.LocalEventArgs.MainPriceListService;
using System.Collections.Generic;
using System.Threading.Tasks;
using gardenor.lims.adminpanel.CoveragePlanService;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Volo.Abp.Uow;

namespace  gardenor.lims.adminpanel.MainPriceListService.EventHandlers;

public class MainPriceListServicePriceUpdatedLocalEventHandler: LocalEventHandlerBase<MainPriceListServicePriceUpdatedLocalEventHandler, MainPriceListServicePriceChangedLocalEto>
{
    private readonly ICoveragePlanServiceManager CoveragePlanServiceManager;

    public MainPriceListServicePriceUpdatedLocalEventHandler(ICoveragePlanServiceManager coveragePlanServiceManager)
    {
        CoveragePlanServiceManager = coveragePlanServiceManager;
    }
    
    [UnitOfWork]
    public override async Task ProcessEventAsync(MainPriceListServicePriceChangedLocalEto eventData, string tenantName)
    {
        var sync = LazyServiceProvider.LazyGetRequiredService<CoveragePlanServiceGlabSync>();
        // Keyed on both the list and the service id, unlike the list-wide lookup used for
        // discounts and raises, and taken before the new price is written.
        var affectedPlanIds =
            await sync.GetPlanIdsByPriceListServiceAsync(eventData.MainPriceListId, eventData.ServiceId);
        
        // Passes only the new price; the old price is not part of this call.
        var result = await CoveragePlanServiceManager.UpdateCoveragePlanPriceListServicePriceAsync(eventData.MainPriceListId,eventData.ServiceId,eventData.ServicePrice);
        if (result.IsSuccess)
            Logger.LogInformation("Coverage Plan Price List Service Updated {service}",
                "MainPriceListServicePriceUpdatedLocalEventHandler");
        
        // Called even when the update failed; only success is logged above.
        sync.ReconcileOnCompleted(affectedPlanIds);
    }

    protected override Dictionary<string, string> GetScopeInformation(MainPriceListServicePriceChangedLocalEto eventData)
    {
        var scopeInformation = base.GetScopeInformation(eventData);

        // The scope records the tenant and list but not the service id, so entries cannot be told
        // apart by service.
        scopeInformation.Add("TenantId", eventData.TenantId.ToString());

        scopeInformation.Add("MainPriceListId", eventData.MainPriceListId.ToString());

        return scopeInformation;
    }
}
