/*
 * Applies a percentage raise on a main price list to the coverage-plan services that take their
 * price from that list. The affected plan ids are gathered through CoveragePlanServiceGlabSync
 * before the coverage plan service manager raises the prices. They are then passed back to the
 * same sync object for reconciliation. The method runs inside one unit of work because of the
 * UnitOfWork attribute.
 */
using gardenor.lims.adminpanel.LocalEventArgs.MainPriceListService;
using System.Collections.Generic;
using System.Threading.Tasks;
using gardenor.lims.adminpanel.CoveragePlanService;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Volo.Abp.Uow;

namespace gardenor.lims.adminpanel.MainPriceListService.EventHandlers;

public class MainPriceListRaiseAppliedLocalEventHandler: LocalEventHandlerBase<MainPriceListRaiseAppliedLocalEventHandler, MainPriceListRaiseAppliedLocalEto>
{
    private readonly ICoveragePlanServiceManager CoveragePlanServiceManager;
        
    public MainPriceListRaiseAppliedLocalEventHandler(ICoveragePlanServiceManager coveragePlanServiceManager)
    {
        CoveragePlanServiceManager = coveragePlanServiceManager;
    }
    
    [UnitOfWork]
    public override async Task ProcessEventAsync(MainPriceListRaiseAppliedLocalEto eventData, string tenantName)
    {
        var sync = LazyServiceProvider.LazyGetRequiredService<CoveragePlanServiceGlabSync>();
        // The lookup is keyed only on the price list, so every plan priced from it is included,
        // not only plans whose prices actually change.
        var affectedPlanIds = await sync.GetPlanIdsByPriceListAsync(eventData.MainPriceListId);
        
        var coveragePlanServiceResult = await CoveragePlanServiceManager.RaiseMainPriceListServicesPriceAsync(
            eventData.MainPriceListId, eventData.RaisePercentage);

        if (coveragePlanServiceResult.IsSuccess)
            Logger.LogInformation("Coverage Plan Service Price List Value Object Updated {service}",
                "MainPriceListRaiseAppliedLocalEventHandler");
        
        // Called regardless of the raise result; a failure leaves no log entry here.
        sync.ReconcileOnCompleted(affectedPlanIds);
    }

    protected override Dictionary<string, string> GetScopeInformation(MainPriceListRaiseAppliedLocalEto eventData)
    {
        var scopeInformation = base.GetScopeInformation(eventData);

        // Adds the event's tenant and list ids to the base scope entries; a duplicate key from the
        // base would make Add throw.
        scopeInformation.Add("TenantId", eventData.TenantId.ToString());

        scopeInformation.Add("MainPriceListId", eventData.MainPriceListId.ToString());

        return scopeInformation;
    }
}
