/*
 * Flat read model of an identity user with its role ids, last login date and signature. It has no
 * parameterless constructor. The one constructor copies all fifteen arguments into the matching
 * properties, with Id going through the EntityDto base.
 */
namespace gardenor.lims.adminpanel.Identity;

public class IdentityUserWithRolesDto : EntityDto<Guid>
{
    public Guid? TenantId { get; set; }

    public string UserName { get; set; }

    public string? Name { get; set; }

    public string? Surname { get; set; }

    public string Email { get; set; }

    public bool EmailConfirmed { get; set; }

    public string? PhoneNumber { get; set; }

    public bool PhoneNumberConfirmed { get; set; }

    public bool IsActive { get; set; }

    public bool LockoutEnabled { get; set; }

    public int AccessFailedCount { get; set; }

    /// <summary>
    /// The constructor stores the list reference as passed, so the caller and this object share one
    /// list instance.
    /// </summary>
    public List<Guid> RoleIds { get; set; }

    public DateTime? LastLoginDate { get; set; }

    public string? Signature { get; set; }

    /// <summary>
    /// Parameters follow the property order from id to signature, so positional callers must keep
    /// that order.
    /// </summary>
    public IdentityUserWithRolesDto(Guid id, Guid? tenantId, string userName, string? name, string? surname, string email,
        bool emailConfirmed, string? phoneNumber, bool phoneNumberConfirmed, bool isActive, bool lockoutEnabled,
        int accessFailedCount, List<Guid> roleIds, DateTime? lastLoginDate, string? signature)
    {
        Id = id;
        TenantId = tenantId;
        UserName = userName;
        Name = name;
        Surname = surname;
        Email = email;
        EmailConfirmed = emailConfirmed;
        PhoneNumber = phoneNumber;
        PhoneNumberConfirmed = phoneNumberConfirmed;
        IsActive = isActive;
        LockoutEnabled = lockoutEnabled;
        AccessFailedCount = accessFailedCount;
        RoleIds = roleIds;
        LastLoginDate = lastLoginDate;
        Signature = signature;
    }
}
