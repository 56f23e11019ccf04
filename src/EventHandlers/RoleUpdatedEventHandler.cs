/*
 * Renames a role inside the comma-separated "ChangesOnOtherRolePermissions" property of every role
 * in a tenant when an IdentityRoleNameChangedEto arrives. The handler switches to the event's
 * tenant, loads all roles there and checks each list. Where the old name is an exact entry, it is
 * swapped for the new name and the role is saved with UpdateAsync. Roles whose list does not hold
 * the old name are left untouched and not written.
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
using gardenor.lims.adminpanel.Organization;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Uow;

namespace gardenor.lims.adminpanel.EventHandlers;

public class RoleUpdatedEventHandler :
    IDistributedEventHandler<IdentityRoleNameChangedEto>,
    ITransientDependency
{
    private readonly IRepository<IdentityRole> RoleRepository;

    public RoleUpdatedEventHandler(
        IRepository<IdentityRole> roleRepository,
        ILogger<RoleUpdatedEventHandler> logger,
        ICurrentTenant currentTenant)
    {
        RoleRepository = roleRepository;
        Logger = logger;
        CurrentTenant = currentTenant;
    }

    private ILogger<RoleUpdatedEventHandler> Logger { get; set; }
    private readonly ICurrentTenant CurrentTenant;

    [UnitOfWork]
    public async Task HandleEventAsync(IdentityRoleNameChangedEto eventData)
    {
        Logger.LogInformation("started IdentityRoleNameUpdated with data {eventData}", eventData);

        // The tenant scope decides which roles GetListAsync returns, so the rename stays within
        // the event's tenant.
        using (CurrentTenant.Change(eventData.TenantId))
        {
            await UpdateChangesOnOtherRolePermissionsAsync(eventData.Name, eventData.OldName);
            Logger.LogInformation("ended IdentityRoleNameUpdated");
        }
    }

    [UnitOfWork]
    private async Task UpdateChangesOnOtherRolePermissionsAsync(string roleName, string oldName)
    {
        // Loads every role of the tenant, since any of them may list the renamed role.
        var roles = (await RoleRepository.GetListAsync());

        foreach (var role in roles)
        {
            string assignedRoles =role.GetProperty<string>("ChangesOnOtherRolePermissions");

            // Only a role whose list holds oldName itself gets it renamed.
            if (assignedRoles?.Split(',').Contains(oldName) == true)
            {
                // At this point assignedRoles is known to be non-null and to hold oldName, so the
                // empty-list branch is not reached.
                List<string> changesOnOtherRolePermissions = !assignedRoles.IsNullOrWhiteSpace() ?
                    assignedRoles.Split(',').ToList()
                    :new List<string>();
                // Remove then Add moves the renamed entry to the end: "a,old,b" renamed from "old"
                // to "new" becomes "a,b,new"; only the first copy of oldName is removed.
                changesOnOtherRolePermissions.Remove(oldName);
                changesOnOtherRolePermissions.Add(roleName);
                role.SetProperty("ChangesOnOtherRolePermissions", changesOnOtherRolePermissions.JoinAsString(","));
                await RoleRepository.UpdateAsync(role);
            }
        }
    }
}
