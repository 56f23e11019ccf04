/*
 * Reflects changes to a user account onto the organization linked to that user. Both handlers
 * switch to the user's tenant and look up the first organization whose UserId equals the user's
 * id. On update, the organization's email, phone number and login user name are replaced through
 * OrganizationManager.UpdateAsync. On delete, the organization keeps existing but its user link is
 * cleared.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Data;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.EventBus;
using Volo.Abp.EventBus.Distributed;
using Volo.Abp.Identity;
using System.Linq;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Domain.Entities.Events.Distributed;
using Volo.Abp.Uow;
using gardenor.lims.EtoEventArgs;
using gardenor.lims.adminpanel.Organization;
using gardenor.lims.adminpanel.Args.Organization;

namespace gardenor.lims.adminpanel.EventHandlers;

public class IdentityUserEventHandler :
    IDistributedEventHandler<EntityDeletedEto<GardenorUserEto>>,
    IDistributedEventHandler<EntityUpdatedEto<GardenorUserEto>>,
    ITransientDependency
{
    private readonly IOrganizationManager OrganizationManager;

    public IdentityUserEventHandler(ILogger<IdentityUserEventHandler> logger,
        ICurrentTenant currentTenant,
        IOrganizationManager organizationManager)
    {
        Logger = logger;
        CurrentTenant = currentTenant;
        OrganizationManager = organizationManager;
    }

    private ILogger<IdentityUserEventHandler> Logger { get; set; }
    private readonly ICurrentTenant CurrentTenant;

    [UnitOfWork]
    public async Task HandleEventAsync(EntityUpdatedEto<GardenorUserEto> eventData)
    {
        Logger.LogInformation("started IdentityUserUpdated with data {eventData}", eventData);

        using (CurrentTenant.Change(eventData.Entity.TenantId))
        {
            // FirstOrDefault means at most one organization is changed, even if several share this
            // UserId.
            var organization = (await OrganizationManager.GetQueryableAsync()).FirstOrDefault(o => o.UserId == eventData.Entity.Id);
            if (organization is not null)
            {
                // Only these three contact and login fields are passed on; other changes to the
                // user are not copied to the organization.
                UpdateOrganizationArgs toBeUpdated = new UpdateOrganizationArgs()
                {
                    Email = eventData.Entity.Email,
                    PhoneNumber = eventData.Entity.PhoneNumber,
                    LoginUserName = eventData.Entity.UserName
                };
                await OrganizationManager.UpdateAsync(organization, toBeUpdated);
            }
            Logger.LogInformation("ended IdentityUserUpdated");
        }
        
    }

    [UnitOfWork]
    public async Task HandleEventAsync(EntityDeletedEto<GardenorUserEto> eventData)
    {
        Logger.LogInformation("started IdentityUserDeleted with data {eventData}", eventData);

        using (CurrentTenant.Change(eventData.Entity.TenantId))
        {
            var organization = (await OrganizationManager.GetQueryableAsync()).FirstOrDefault(o => o.UserId == eventData.Entity.Id);
            // When no organization has this user id, nothing happens; otherwise only the link is
            // removed, and no repository call follows in this method.
            organization?.RemoveUserId();
            Logger.LogInformation("ended IdentityUserDeleted");
        }
    }


}
