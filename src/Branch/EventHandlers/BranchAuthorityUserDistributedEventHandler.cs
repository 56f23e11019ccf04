/*
 * Handles a distributed event that grants a user access to a set of branches. It resolves the
 * user's name from the identity service, adds the user to each branch through the branch manager,
 * and then records the same branch list on the user through the GLab user service. The whole call
 * runs in one unit of work.
 */
using gardenor.lims.adminpanel.GlabUser;
using gardenor.lims.adminpanel.LocalEventArgs.Branch;
using Microsoft.Extensions.Logging;
using Volo.Abp.Identity.Integration;
using Volo.Abp.Uow;

namespace gardenor.lims.adminpanel.Branch.EventHandlers;

public class BranchAuthorityUserDistributedEventHandler(
    IBranchManager branchManager,
    ILogger<BranchAuthorityUserDistributedEventHandler> logger,
    IIdentityUserIntegrationService identityUserIntegrationService,
    IGlabUserAppService glabUserAppService)
    : DistributedEventHandlerBase<BranchAuthorityUserDistributedEventHandler, BranchAuthorityEto>
{

    [UnitOfWork]
    public override async Task ProcessEventAsync(BranchAuthorityEto eventData)
    {
        // A user the identity service cannot find is still added to the branches, with an empty
        // user name.
        var userName = string.Empty;
        var user = await identityUserIntegrationService.FindByIdAsync(eventData.UserId);
        if (user != null)
        {
            userName = user.UserName;
        }

        foreach (var branchId in eventData.BranchIds)
        {
            var result = await branchManager.AddBranchUserAsync(branchId, eventData.UserId, userName);
            // The first failed add logs and stops, so later branches are skipped and the user's
            // branch list is not updated.
            if (result.IsFailed)
            {
                logger.LogError("Adding User {UserId} to Branch {BranchId} failed", eventData.UserId, branchId);
                return;
            }

            logger.LogInformation("Added User {UserId} to Branch {BranchId}", eventData.UserId, branchId);
        }

        var branchesDto = new UpdateGlabUserBranchesDto()
        {
            UserId = eventData.UserId,
            BranchIds = eventData.BranchIds
        };
        
        var updateBranch = await glabUserAppService.UpdateUserBranchesInGlabAsync(branchesDto);

        if (updateBranch.IsFailed)
        {
            logger.LogError("Update User {UserId} failed", eventData.UserId);
            return;
        }
    }

    /// <summary>
    /// BranchIds is null-checked here and logged as one string with the ids joined by commas.
    /// </summary>
    protected override Dictionary<string, string> GetScopeInformation(BranchAuthorityEto eventData)
    {
        var scopeInformation = base.GetScopeInformation(eventData);
        scopeInformation.Add("TenantId", eventData.TenantId.ToString());
        scopeInformation.Add("UserId", eventData.UserId.ToString());
        scopeInformation.Add("BranchIds", eventData.BranchIds != null ? string.Join(",", eventData.BranchIds) : string.Empty);
        return scopeInformation;
    }
}
