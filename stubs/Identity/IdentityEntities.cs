// Stand-in for ABP's Volo.Abp.Identity.Domain entities and Volo.Abp.Identity.Domain.Shared
// constants (not served by NuGet): users, roles and the roles of a user, kept in the program's
// DbContext (see ConfigureIdentity).
using Volo.Abp.Data;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Users;

namespace Volo.Abp.Identity
{
    public static class IdentityUserConsts
    {
        public const int MaxUserNameLength = 256;

        public const int MaxEmailLength = 256;

        public const int MaxPasswordLength = 128;

        public const int MaxPhoneNumberLength = 16;
    }

    public class IdentityUser : AggregateRoot<Guid>, IUser, IMultiTenant, IHasExtraProperties
    {
        public Guid? TenantId { get; private set; }

        // User name, e-mail and password are set through IdentityUserManager.
        public string UserName { get; internal set; }

        public string NormalizedUserName { get; internal set; }

        public string? Name { get; set; }

        public string? Surname { get; set; }

        public string Email { get; internal set; }

        public string NormalizedEmail { get; internal set; }

        public bool EmailConfirmed { get; internal set; }

        public string? PasswordHash { get; internal set; }

        public string? PhoneNumber { get; private set; }

        public bool PhoneNumberConfirmed { get; private set; }

        public bool IsActive { get; private set; }

        public bool LockoutEnabled { get; private set; }

        public int AccessFailedCount { get; private set; }

        public ICollection<IdentityUserRole> Roles { get; private set; } = new List<IdentityUserRole>();

        public Dictionary<string, object?> ExtraProperties { get; private set; } = new();

        private IdentityUser()
        {
        }

        /// <summary>
        /// ABP's constructor rejects a null or empty user name or e-mail and sets a fresh security
        /// stamp; this stub keeps no security stamp, and a null name or e-mail fails with
        /// NullReferenceException at ToUpperInvariant.
        /// </summary>
        public IdentityUser(Guid id, string userName, string email, Guid? tenantId = null) : base(id)
        {
            TenantId = tenantId;
            UserName = userName;
            NormalizedUserName = userName.ToUpperInvariant();
            Email = email;
            NormalizedEmail = email.ToUpperInvariant();
            IsActive = true;
        }

        public void SetIsActive(bool isActive) => IsActive = isActive;

        public void SetPhoneNumber(string? phoneNumber, bool confirmed)
        {
            PhoneNumber = phoneNumber;
            PhoneNumberConfirmed = !string.IsNullOrWhiteSpace(phoneNumber) && confirmed;
        }

        internal bool IsInRole(Guid roleId) => Roles.Any(r => r.RoleId == roleId);

        internal void AddRole(Guid roleId)
        {
            if (!IsInRole(roleId))
            {
                Roles.Add(new IdentityUserRole(Id, roleId, TenantId));
            }
        }

        internal void RemoveRole(Guid roleId)
        {
            foreach (var userRole in Roles.Where(r => r.RoleId == roleId).ToList())
            {
                Roles.Remove(userRole);
            }
        }
    }

    public class IdentityUserRole : IMultiTenant
    {
        public Guid? TenantId { get; private set; }

        public Guid UserId { get; private set; }

        public Guid RoleId { get; private set; }

        private IdentityUserRole()
        {
        }

        internal IdentityUserRole(Guid userId, Guid roleId, Guid? tenantId)
        {
            UserId = userId;
            RoleId = roleId;
            TenantId = tenantId;
        }
    }

    public class IdentityRole : AggregateRoot<Guid>, IMultiTenant, IHasExtraProperties
    {
        public Guid? TenantId { get; private set; }

        // The name is set through IdentityRoleManager.
        public string Name { get; internal set; }

        public string NormalizedName { get; internal set; }

        public bool IsDefault { get; set; }

        public bool IsPublic { get; set; }

        public Dictionary<string, object?> ExtraProperties { get; private set; } = new();

        private IdentityRole()
        {
        }

        /// <summary>
        /// ABP's role constructor also rejects a null or empty name; here a null name fails at
        /// ToUpperInvariant.
        /// </summary>
        public IdentityRole(Guid id, string name, Guid? tenantId = null) : base(id)
        {
            Name = name;
            NormalizedName = name.ToUpperInvariant();
            TenantId = tenantId;
        }
    }
}
