/*
 * Maps an identity user to IdentityUserWithRolesDto, reducing its role links to role ids.
 * LastLoginDate and Signature are read from its extra properties, which give null when unset.
 */
using Volo.Abp.Identity;
using Volo.Abp.Data;

namespace gardenor.lims.adminpanel.Identity;

public static class IdentityUserMapper
{
    public static IdentityUserWithRolesDto ToIdentityUserWithRolesDto(this IdentityUser source)
    {
        return new IdentityUserWithRolesDto(source.Id,source.TenantId,source.UserName,source.Name,source.Surname,source.Email,source.EmailConfirmed,
            source.PhoneNumber,source.PhoneNumberConfirmed,source.IsActive,source.LockoutEnabled,source.AccessFailedCount,source.Roles.Select(x=>x.RoleId).ToList(),
            source.GetProperty<DateTime?>("LastLoginDate"),source.GetProperty<string>("Signature"));
    }
}
