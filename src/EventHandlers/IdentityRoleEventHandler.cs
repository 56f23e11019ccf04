/*
 * Keeps the comma-separated "ChangesOnOtherRolePermissions" extra property on roles up to date
 * when a role is created or deleted. Each handler switches to the tenant named in the event before
 * it touches the repository, so it only sees that tenant's roles. On creation the new role's name
 * is appended to the lists of the "admin" role and of the new role itself. On deletion the name is
 * removed from every role's list. Each changed role is written back with UpdateAsync.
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
using System.Collections.Generic;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Domain.Entities.Events.Distributed;
using Volo.Abp.Uow;

namespace gardenor.lims.adminpanel.EventHandlers;

public class IdentityRoleEventHandler :
    IDistributedEventHandler<EntityDeletedEto<IdentityRoleEto>>,
    IDistributedEventHandler<EntityCreatedEto<IdentityRoleEto>>,
    ITransientDependency
{
    /// <summary>
    /// The generic IdentityRole repository; every call below runs under the tenant chosen by
    /// CurrentTenant.Change.
    /// </summary>
    private readonly IRepository<IdentityRole> RoleRepository;

    public IdentityRoleEventHandler(ILogger<IdentityRoleEventHandler> logger,
        ICurrentTenant currentTenant,
        IRepository<IdentityRole> roleRepository)
    {
        Logger = logger;
        CurrentTenant = currentTenant;
        RoleRepository = roleRepository;
    }

    private ILogger<IdentityRoleEventHandler> Logger { get; set; }
    private readonly ICurrentTenant CurrentTenant;

    [UnitOfWork]
    public async Task HandleEventAsync(EntityCreatedEto<IdentityRoleEto> eventData)
    {
        Logger.LogInformation("started IdentityRoleCreated with data {eventData}", eventData);

        // The role lookup depends on this tenant scope; outside it the repository would return
        // roles of whatever tenant is current.
        using (CurrentTenant.Change(eventData.Entity.TenantId))
        {
            await AddToItsSelfAndAdminRoleChangesOnOtherRolePermissionsAsync(eventData.Entity.Name);
            Logger.LogInformation("ended IdentityRoleCreated");
        }
    }

    [UnitOfWork]
    public async Task HandleEventAsync(EntityDeletedEto<IdentityRoleEto> eventData)
    {
        Logger.LogInformation("started IdentityRoleDeleted with data {eventData}", eventData);

        using (CurrentTenant.Change(eventData.Entity.TenantId))
        {
            await DeleteFromChangesOnOtherRolePermissionsAsync(eventData.Entity.Name);
            Logger.LogInformation("ended IdentityRoleDeleted");
        }
    }

    [UnitOfWork]
    private async Task AddToItsSelfAndAdminRoleChangesOnOtherRolePermissionsAsync(string roleName)
    {
        // Loads all roles of the tenant and filters them in memory; only "admin" and the newly
        // created role get the name added.
        var roles = (await RoleRepository.GetListAsync()).Where(x=>x.Name=="admin"||x.Name==roleName).ToList();

        foreach (var role in roles)
        {
            string assignedRoles =role.GetProperty<string>("ChangesOnOtherRolePermissions");
            // A null, empty or blank property starts an empty list; for example "editor,viewer"
            // becomes ["editor","viewer"].
            List<string> changesOnOtherRolePermissions = !assignedRoles.IsNullOrWhiteSpace() ?
                assignedRoles.Split(',').ToList()
            :new List<string>();
            
            // Skipping an existing entry keeps names unique, so a repeated create event does not
            // duplicate the name or trigger a write.
            if (changesOnOtherRolePermissions.Contains(roleName)) continue;
            changesOnOtherRolePermissions.Add(roleName);
            // Stores the list joined back with commas, so "editor,viewer" plus "qa" becomes
            // "editor,viewer,qa".
            role.SetProperty("ChangesOnOtherRolePermissions", changesOnOtherRolePermissions.JoinAsString(","));
            await RoleRepository.UpdateAsync(role);
        }

    }
    
    [UnitOfWork]
    private async Task DeleteFromChangesOnOtherRolePermissionsAsync(string roleName)
    {
        // Every role in the tenant is checked, because any role's list may name the deleted role.
        var roles = (await RoleRepository.GetListAsync());

        foreach (var role in roles)
        {
            string assignedRoles =role.GetProperty<string>("ChangesOnOtherRolePermissions");

            // This is a substring test on the whole string, so deleting "lab" also enters the
            // branch for a list "lab2"; Remove then matches no item and the unchanged list is
            // written back.
            if (assignedRoles is not null && assignedRoles.Contains(roleName))
            {
                List<string> changesOnOtherRolePermissions = !assignedRoles.IsNullOrWhiteSpace() ?
                    assignedRoles.Split(',').ToList()
                    :new List<string>();
                // Remove deletes only the first exact match; for "a,lab,b" the result is "a,b".
                changesOnOtherRolePermissions.Remove(roleName);
                role.SetProperty("ChangesOnOtherRolePermissions", changesOnOtherRolePermissions.JoinAsString(","));
                await RoleRepository.UpdateAsync(role);
            }
        }

    }

}
