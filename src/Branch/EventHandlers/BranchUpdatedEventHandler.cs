/*
 * Reacts to a local branch-updated event by copying the branch's id, code, name and active status
 * into the branch value object held by coverage plans, inside a unit of work, and then logs that
 * the update ran. The logging scope is extended with the tenant and branch ids so log entries can
 * be traced to the event.
 */
using gardenor.lims.adminpanel.CoveragePlan;
using gardenor.lims.adminpanel.GlabUser;
using gardenor.lims.adminpanel.LocalEventArgs.Branch;
using Microsoft.Extensions.Logging;
using Volo.Abp.Uow;

namespace gardenor.lims.adminpanel.Branch.EventHandlers;

public class BranchUpdatedEventHandler(
    IGlabUserManager glabUserManager, ICoveragePlanManager coveragePlanManager) : LocalEventHandlerBase<BranchUpdatedEventHandler, BranchUpdatedLocalEto>
{

    [UnitOfWork]
    public override async Task ProcessEventAsync(BranchUpdatedLocalEto eventData, string tenantName)
    {
      await coveragePlanManager.UpdateCoveragePlanBranchValueObject(eventData.BranchId, eventData.BranchCode, eventData.BranchName,eventData.ActiveStatus);
      Logger.LogInformation("Coverage Plan Branch Value Object Updated {service}", nameof(BranchUpdatedEventHandler));
    }

    protected override Dictionary<string, string> GetScopeInformation(BranchUpdatedLocalEto eventData)
    {
        var scopeInformation = base.GetScopeInformation(eventData);
        scopeInformation.Add("TenantId", eventData.TenantId.ToString());
        scopeInformation.Add("BranchId", eventData.BranchId.ToString());
        return scopeInformation;
    }
}
