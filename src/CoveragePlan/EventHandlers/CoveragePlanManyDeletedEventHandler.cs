/*
 * Handles the local event for several deleted coverage plans at once. All their services are
 * deleted in one call inside a unit of work, then the same id list goes to the sync component for
 * reconciliation. This mirrors the single-plan handler, except that the log scope holds only the
 * tenant id.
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

public class CoveragePlanManyDeletedEventHandler : gardenor.lims.LocalEventHandlerBase<CoveragePlanManyDeletedEventHandler, CoveragePlanManyDeletedEto> 
{
    private readonly ICoveragePlanServiceManager CoveragePlanServiceManager;
    public CoveragePlanManyDeletedEventHandler( ICoveragePlanServiceManager coveragePlanServiceManager)
    {
        CoveragePlanServiceManager = coveragePlanServiceManager;
    }
    [UnitOfWork]
    public override async Task ProcessEventAsync(CoveragePlanManyDeletedEto eventData, string tenantName)
    {
          var result = await CoveragePlanServiceManager.DeleteCoveragePlanServicesAsync(eventData.CoveragePlanIds);
        // A failure is raised, so the plans' delete rolls back with it and nothing is reconciled.
        if (result.IsFailed) throw new BusinessException(message: result.Errors.JoinAsString(","));
        Logger.LogInformation("Coverage Plan Services Deleted {service}", "CoveragePlanManyDeletedEventHandler");
        var sync = LazyServiceProvider.LazyGetRequiredService<CoveragePlanServiceGlabSync>();
        // The ids pass unchanged from the event, so reconciliation covers exactly the plans whose
        // services were just deleted.
        sync.ReconcileOnCompleted(eventData.CoveragePlanIds);
    }

    protected override Dictionary<string, string> GetScopeInformation(CoveragePlanManyDeletedEto eventData)
    {
        var scopeInformation = base.GetScopeInformation(eventData);

        // No plan id is added, because the event carries a list of ids rather than one.
        scopeInformation.Add("TenantId", eventData.TenantId.ToString());

        return scopeInformation;
    }
}
