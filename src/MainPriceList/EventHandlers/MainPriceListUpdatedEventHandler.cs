/*
 * When a main price list changes, copies its new code and name into the price list references held
 * by coverage plans, then into those held by coverage plan services, all inside one unit of work.
 * Each step's failed result is turned into a BusinessException, so the coverage plan service
 * update runs only after the coverage plan update succeeds. The scope information adds the tenant
 * and price list ids for logging.
 */
using gardenor.lims.adminpanel.CoveragePlan;
using gardenor.lims.adminpanel.CoveragePlanService;
using gardenor.lims.adminpanel.LocalEventArgs.MainPriceList;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.Uow;

namespace gardenor.lims.adminpanel.MainPriceList.EventHandlers;

public class MainPriceListUpdatedEventHandler(ICoveragePlanManager coveragePlanManager,
    ICoveragePlanServiceManager coveragePlanServiceManager) :
    LocalEventHandlerBase<MainPriceListUpdatedEventHandler, MainPriceListUpdatedLocalEto>
{
    private readonly ICoveragePlanManager CoveragePlanManager = coveragePlanManager;
    private readonly ICoveragePlanServiceManager CoveragePlanServiceManager = coveragePlanServiceManager;

    [UnitOfWork]
    public override async Task ProcessEventAsync(MainPriceListUpdatedLocalEto eventData, string tenantName)
    {
        // A failed result is thrown, so the base logs it and the unit of work, with the price
        // list's change, rolls back instead of leaving coverage plans with the old names.
        var result = await CoveragePlanManager.UpdateCoveragePlanPriceListsAsync(eventData.MainPriceListId, eventData.MainPriceListCode, eventData.MainPriceListName);
        // Error messages are joined with ", ", so errors "A" and "B" give the exception message
        // "A, B".
        if (result.IsFailed)
            throw new BusinessException(message: string.Join(", ", result.Errors.Select(x => x.Message)));
        Logger.LogInformation("Coverage Plan Price List Value Object Updated {service}", nameof(MainPriceListUpdatedEventHandler));

        // Runs only after the coverage plan update has succeeded, and uses the same id, code and
        // name from the event.
        var coveragePlanServiceResult = await CoveragePlanServiceManager.UpdateCoveragePlanPriceListsAsync(eventData.MainPriceListId, eventData.MainPriceListCode, eventData.MainPriceListName);
        if (coveragePlanServiceResult.IsFailed)
            throw new BusinessException(message: string.Join(", ", coveragePlanServiceResult.Errors.Select(x => x.Message)));
        Logger.LogInformation("Coverage Plan Service Price List Value Object Updated {service}", nameof(MainPriceListUpdatedEventHandler));
    }

    protected override Dictionary<string, string?> GetScopeInformation(MainPriceListUpdatedLocalEto eventData)
    {
        // Dictionary.Add throws on a duplicate key, so the base dictionary must not already
        // contain "TenantId" or "MainPriceListId".
        var information = base.GetScopeInformation(eventData);
        information.Add("TenantId", eventData.TenantId.ToString());
        information.Add("MainPriceListId", eventData.MainPriceListId.ToString());
        return information;
    }
}
