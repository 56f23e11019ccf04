/*
 * Handles a coverage plan update by reloading the plan through the plan manager. The mapper turns
 * it into value-object arguments, which go to the service manager's value-object update. Unlike
 * the delete handlers, this one never throws on failure; it logs or stays silent.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using gardenor.lims.adminpanel.CoveragePlanService;
using gardenor.lims.adminpanel.LocalEventArgs.CoveragePlan;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Volo.Abp.Uow;

namespace gardenor.lims.adminpanel.CoveragePlan.EventHandlers;

public class CoveragePlanUpdatedEventHandler : gardenor.lims.LocalEventHandlerBase<CoveragePlanUpdatedEventHandler, CoveragePlanUpdatedEto>
{
    private readonly ICoveragePlanServiceManager CoveragePlanServiceManager;
    private readonly ICoveragePlanManager CoveragePlanManager;
    public CoveragePlanUpdatedEventHandler(ICoveragePlanServiceManager coveragePlanServiceManager
                    , ICoveragePlanManager coveragePlanManager)
    {
        CoveragePlanServiceManager = coveragePlanServiceManager;
        CoveragePlanManager = coveragePlanManager;
    }
    [UnitOfWork]
    public override async Task ProcessEventAsync(CoveragePlanUpdatedEto eventData, string tenantName)
    {
        // The plan is read back by id, so the update is built from the plan's stored state.
        var coveragePlanResult = await CoveragePlanManager.GetAsync(eventData.CoveragePlanId);
        if(coveragePlanResult.IsFailed)
        {
            Logger.LogCritical("Error {error} {service}", coveragePlanResult.Errors, "CoveragePlanUpdatedEventHandler");
            // A plan that cannot be loaded is logged as critical and the handler returns without
            // raising, so it does not fail the unit of work.
            return;
        }

        var result = await CoveragePlanServiceManager.UpdateCoveragePlanValueObjectAsync(CoveragePlanMapper.ToCreateCoveragePlanValueObjectArgs(coveragePlanResult.Value));

        // A failed update is neither logged nor raised; only success is recorded.
        if (result.IsSuccess)
            Logger.LogInformation("Coverage Plan Services Coverage Plan Value Object Updated {service}", "CoveragePlanUpdatedEventHandler");
    }

    protected override Dictionary<string, string> GetScopeInformation(CoveragePlanUpdatedEto eventData)
    {
        var scopeInformation = base.GetScopeInformation(eventData);

        scopeInformation.Add("TenantId", eventData.TenantId.ToString());

        return scopeInformation;
    }
}
