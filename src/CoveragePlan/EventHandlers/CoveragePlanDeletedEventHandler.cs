/*
 * Handles the local event for one deleted coverage plan. Inside a unit of work it deletes that
 * plan's services through the service manager, then hands the plan id to a sync component for
 * reconciliation. The log scope carries the tenant and plan ids.
 */
using FluentResults;
using gardenor.lims.adminpanel.CoveragePlanService;
using gardenor.lims.adminpanel.LocalEventArgs.CoveragePlan;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.Uow;

namespace gardenor.lims.adminpanel.CoveragePlan.EventHandlers;

public class CoveragePlanDeletedEventHandler : gardenor.lims.LocalEventHandlerBase<CoveragePlanDeletedEventHandler, CoveragePlanDeletedEto> 
{
    private readonly ICoveragePlanServiceManager CoveragePlanServiceManager;
    public CoveragePlanDeletedEventHandler( ICoveragePlanServiceManager coveragePlanServiceManager)
    {
        CoveragePlanServiceManager = coveragePlanServiceManager;
    }
    [UnitOfWork]
    public override async Task ProcessEventAsync(CoveragePlanDeletedEto eventData, string tenantName)
    {
          // The single id is wrapped in a one-element collection so that the same bulk delete used
          // for many plans serves here too.
          var result = await CoveragePlanServiceManager.DeleteCoveragePlanServicesAsync([eventData.CoveragePlanId]);
        // A failure is raised, so the plan's delete rolls back with it and nothing is reconciled.
        if (result.IsFailed) throw new BusinessException(message: result.Errors.JoinAsString(","));
        Logger.LogInformation("Coverage Plan Service Deleted {service}", "CoveragePlanDeletedEventHandler");
        // The sync component is resolved lazily instead of injected, and it is reached only after
        // the services were deleted without failure.
        var sync = LazyServiceProvider.LazyGetRequiredService<CoveragePlanServiceGlabSync>();
        sync.ReconcileOnCompleted([eventData.CoveragePlanId]);
    }

    protected override Dictionary<string, string> GetScopeInformation(CoveragePlanDeletedEto eventData)
    {
        var scopeInformation = base.GetScopeInformation(eventData);

        // Keys added here sit beside whatever the base scope already holds, so they must not
        // repeat a base key, or Add will throw.
        scopeInformation.Add("TenantId", eventData.TenantId.ToString());
        scopeInformation.Add("CoveragePlanId", eventData.CoveragePlanId.ToString());

        return scopeInformation;
    }
}
