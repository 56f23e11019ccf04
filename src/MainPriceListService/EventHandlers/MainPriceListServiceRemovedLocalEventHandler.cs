/*
 * Removes a service from the coverage plans that carry it under a given main price list. The ids
 * of the affected plans are looked up for the list and service pair first. The manager then
 * deletes the coverage-plan price-list service entries, and the collected ids go to
 * CoveragePlanServiceGlabSync for reconciliation.
 */
using gardenor.lims.adminpanel.LocalEventArgs.MainPriceListService;
using System.Collections.Generic;
using System.Threading.Tasks;
using gardenor.lims.adminpanel.CoveragePlanService;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Volo.Abp.Uow;

namespace gardenor.lims.adminpanel.MainPriceListService.EventHandlers;

public class MainPriceListServiceRemovedLocalEventHandler: LocalEventHandlerBase<MainPriceListServiceRemovedLocalEventHandler, MainPriceListServiceRemovedLocalEto>
{
    private readonly ICoveragePlanServiceManager CoveragePlanServiceManager;

    public MainPriceListServiceRemovedLocalEventHandler(ICoveragePlanServiceManager coveragePlanServiceManager)
    {
        CoveragePlanServiceManager = coveragePlanServiceManager;
    }

    [UnitOfWork]
    public override async Task ProcessEventAsync(MainPriceListServiceRemovedLocalEto eventData, string tenantName)
    {
        var sync = LazyServiceProvider.LazyGetRequiredService<CoveragePlanServiceGlabSync>();
        // Runs before the delete, while the links being removed are still present to be looked up.
        var affectedPlanIds =
            await sync.GetPlanIdsByPriceListServiceAsync(eventData.MainPriceListId, eventData.ServiceId);
        
        var result = await CoveragePlanServiceManager.DeleteCoveragePlanPriceListServiceAsync(eventData.MainPriceListId,eventData.ServiceId);
        // Only a successful delete is logged; a failed result produces no entry here.
        if (result.IsSuccess)
            Logger.LogInformation("Coverage Plan Price List Service Deleted {service}",
                "MainPriceListServiceRemovedLocalEventHandler");
        
        // Reconciliation is requested whether or not the delete succeeded.
        sync.ReconcileOnCompleted(affectedPlanIds);
    }

    protected override Dictionary<string, string> GetScopeInformation(MainPriceListServiceRemovedLocalEto eventData)
    {
        var scopeInformation = base.GetScopeInformation(eventData);

        // Same two extra scope keys as the other handlers; Add throws on a key the base already
        // added.
        scopeInformation.Add("TenantId", eventData.TenantId.ToString());

        scopeInformation.Add("MainPriceListId", eventData.MainPriceListId.ToString());

        return scopeInformation;
    }
}
