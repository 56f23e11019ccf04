// Stand-in for ABP's identity user repository and its ASP.NET Core Identity stores
// (Volo.Abp.Identity.Domain and Volo.Abp.Identity.EntityFrameworkCore, not served by NuGet): the
// stores that UserManager and RoleManager work through, over the repositories of the unit of work.
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.EntityFrameworkCore;
using Volo.Abp.Uow;

namespace Volo.Abp.Identity
{
    public interface IIdentityUserRepository : IRepository<IdentityUser, Guid>
    {
        Task<IdentityUser?> FindByNormalizedUserNameAsync(string normalizedUserName);

        Task<IdentityUser?> FindByNormalizedEmailAsync(string normalizedEmail);

        /// <summary>
        /// ABP's IIdentityUserRepository has no GetDbSetAsync, which belongs to its EF Core
        /// repository; this stub declares it here, and the user store calls it.
        /// </summary>
        Task<DbSet<IdentityUser>> GetDbSetAsync();
    }

    // Users found here come with their roles.
    public class EfCoreIdentityUserRepository : EfCoreRepository<IdentityUser, Guid>, IIdentityUserRepository, ITransientDependency
    {
        public EfCoreIdentityUserRepository(IUnitOfWorkManager unitOfWorkManager, IServiceProvider serviceProvider)
            : base(unitOfWorkManager, serviceProvider)
        {
        }

        public override async Task<IdentityUser?> FindAsync(Guid id, bool includeDetails = true, CancellationToken cancellationToken = default) =>
            includeDetails
                ? await (await GetDbSetAsync()).Include(u => u.Roles).FirstOrDefaultAsync(u => u.Id == id, cancellationToken)
                : await base.FindAsync(id, includeDetails, cancellationToken);

        public async Task<IdentityUser?> FindByNormalizedUserNameAsync(string normalizedUserName) =>
            await (await GetDbSetAsync()).Include(u => u.Roles).FirstOrDefaultAsync(u => u.NormalizedUserName == normalizedUserName);

        public async Task<IdentityUser?> FindByNormalizedEmailAsync(string normalizedEmail) =>
            await (await GetDbSetAsync()).Include(u => u.Roles).FirstOrDefaultAsync(u => u.NormalizedEmail == normalizedEmail);
    }

    /// <summary>
    /// ABP's user store also serves logins, claims, security stamps, lockout, phone numbers,
    /// two-factor and tokens; with only the password, e-mail and role stores here, UserManager
    /// throws NotSupportedException for those features.
    /// </summary>
    public class IdentityUserStore :
        IUserPasswordStore<IdentityUser>,
        IUserEmailStore<IdentityUser>,
        IUserRoleStore<IdentityUser>
    {
        private readonly IIdentityUserRepository UserRepository;
        private readonly IRepository<IdentityRole, Guid> RoleRepository;

        public IdentityUserStore(IIdentityUserRepository userRepository, IRepository<IdentityRole, Guid> roleRepository)
        {
            UserRepository = userRepository;
            RoleRepository = roleRepository;
        }

        public Task<string> GetUserIdAsync(IdentityUser user, CancellationToken cancellationToken) => Task.FromResult(user.Id.ToString());

        public Task<string?> GetUserNameAsync(IdentityUser user, CancellationToken cancellationToken) => Task.FromResult<string?>(user.UserName);

        public Task SetUserNameAsync(IdentityUser user, string? userName, CancellationToken cancellationToken)
        {
            user.UserName = userName!;
            return Task.CompletedTask;
        }

        public Task<string?> GetNormalizedUserNameAsync(IdentityUser user, CancellationToken cancellationToken) =>
            Task.FromResult<string?>(user.NormalizedUserName);

        public Task SetNormalizedUserNameAsync(IdentityUser user, string? normalizedName, CancellationToken cancellationToken)
        {
            user.NormalizedUserName = normalizedName!;
            return Task.CompletedTask;
        }

        public async Task<IdentityResult> CreateAsync(IdentityUser user, CancellationToken cancellationToken)
        {
            await UserRepository.InsertAsync(user, autoSave: true, cancellationToken);
            return IdentityResult.Success;
        }

        public async Task<IdentityResult> UpdateAsync(IdentityUser user, CancellationToken cancellationToken)
        {
            // ABP's store turns a concurrency conflict on save into a failed IdentityResult; here
            // the conflict leaves the call as an exception.
            await UserRepository.UpdateAsync(user, autoSave: true, cancellationToken);
            return IdentityResult.Success;
        }

        public async Task<IdentityResult> DeleteAsync(IdentityUser user, CancellationToken cancellationToken)
        {
            await UserRepository.DeleteAsync(user, autoSave: true, cancellationToken);
            return IdentityResult.Success;
        }

        /// <summary>
        /// An id that is not a GUID gives null here, while ABP's store parses it with Guid.Parse,
        /// which throws.
        /// </summary>
        public async Task<IdentityUser?> FindByIdAsync(string userId, CancellationToken cancellationToken) =>
            Guid.TryParse(userId, out var id) ? await UserRepository.FindAsync(id, cancellationToken: cancellationToken) : null;

        public Task<IdentityUser?> FindByNameAsync(string normalizedUserName, CancellationToken cancellationToken) =>
            UserRepository.FindByNormalizedUserNameAsync(normalizedUserName);

        public Task SetPasswordHashAsync(IdentityUser user, string? passwordHash, CancellationToken cancellationToken)
        {
            user.PasswordHash = passwordHash;
            return Task.CompletedTask;
        }

        public Task<string?> GetPasswordHashAsync(IdentityUser user, CancellationToken cancellationToken) => Task.FromResult(user.PasswordHash);

        public Task<bool> HasPasswordAsync(IdentityUser user, CancellationToken cancellationToken) => Task.FromResult(user.PasswordHash != null);

        public Task SetEmailAsync(IdentityUser user, string? email, CancellationToken cancellationToken)
        {
            user.Email = email!;
            return Task.CompletedTask;
        }

        public Task<string?> GetEmailAsync(IdentityUser user, CancellationToken cancellationToken) => Task.FromResult<string?>(user.Email);

        public Task<bool> GetEmailConfirmedAsync(IdentityUser user, CancellationToken cancellationToken) => Task.FromResult(user.EmailConfirmed);

        public Task SetEmailConfirmedAsync(IdentityUser user, bool confirmed, CancellationToken cancellationToken)
        {
            user.EmailConfirmed = confirmed;
            return Task.CompletedTask;
        }

        public Task<IdentityUser?> FindByEmailAsync(string normalizedEmail, CancellationToken cancellationToken) =>
            UserRepository.FindByNormalizedEmailAsync(normalizedEmail);

        public Task<string?> GetNormalizedEmailAsync(IdentityUser user, CancellationToken cancellationToken) =>
            Task.FromResult<string?>(user.NormalizedEmail);

        public Task SetNormalizedEmailAsync(IdentityUser user, string? normalizedEmail, CancellationToken cancellationToken)
        {
            user.NormalizedEmail = normalizedEmail!;
            return Task.CompletedTask;
        }

        public async Task AddToRoleAsync(IdentityUser user, string normalizedRoleName, CancellationToken cancellationToken)
        {
            var role = await FindRoleAsync(normalizedRoleName, cancellationToken)
                       ?? throw new InvalidOperationException($"Role {normalizedRoleName} does not exist.");
            // ABP's store loads the user's role collection first; here Roles holds only what the
            // user was loaded with, which the user lookups of this store include.
            user.AddRole(role.Id);
        }

        public async Task RemoveFromRoleAsync(IdentityUser user, string normalizedRoleName, CancellationToken cancellationToken)
        {
            if (await FindRoleAsync(normalizedRoleName, cancellationToken) is { } role)
            {
                user.RemoveRole(role.Id);
            }
        }

        public async Task<IList<string>> GetRolesAsync(IdentityUser user, CancellationToken cancellationToken)
        {
            // Only roles given directly are named; ABP's store also adds roles the user holds
            // through organization units.
            var roleIds = user.Roles.Select(r => r.RoleId).ToList();
            return await (await RoleRepository.GetQueryableAsync()).Where(r => roleIds.Contains(r.Id)).Select(r => r.Name).ToListAsync(cancellationToken);
        }

        public async Task<bool> IsInRoleAsync(IdentityUser user, string normalizedRoleName, CancellationToken cancellationToken) =>
            await FindRoleAsync(normalizedRoleName, cancellationToken) is { } role && user.IsInRole(role.Id);

        public async Task<IList<IdentityUser>> GetUsersInRoleAsync(string normalizedRoleName, CancellationToken cancellationToken)
        {
            if (await FindRoleAsync(normalizedRoleName, cancellationToken) is not { } role)
            {
                return new List<IdentityUser>();
            }

            return await (await UserRepository.GetDbSetAsync()).Include(u => u.Roles)
                .Where(u => u.Roles.Any(r => r.RoleId == role.Id)).ToListAsync(cancellationToken);
        }

        private async Task<IdentityRole?> FindRoleAsync(string normalizedRoleName, CancellationToken cancellationToken) =>
            await (await RoleRepository.GetQueryableAsync()).FirstOrDefaultAsync(r => r.NormalizedName == normalizedRoleName, cancellationToken);

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// ABP's role store also keeps role claims and turns a concurrency conflict into a failed
    /// result; this stub does neither.
    /// </summary>
    public class IdentityRoleStore : IRoleStore<IdentityRole>
    {
        private readonly IRepository<IdentityRole, Guid> RoleRepository;

        public IdentityRoleStore(IRepository<IdentityRole, Guid> roleRepository)
        {
            RoleRepository = roleRepository;
        }

        public async Task<IdentityResult> CreateAsync(IdentityRole role, CancellationToken cancellationToken)
        {
            await RoleRepository.InsertAsync(role, autoSave: true, cancellationToken);
            return IdentityResult.Success;
        }

        public async Task<IdentityResult> UpdateAsync(IdentityRole role, CancellationToken cancellationToken)
        {
            await RoleRepository.UpdateAsync(role, autoSave: true, cancellationToken);
            return IdentityResult.Success;
        }

        public async Task<IdentityResult> DeleteAsync(IdentityRole role, CancellationToken cancellationToken)
        {
            await RoleRepository.DeleteAsync(role, autoSave: true, cancellationToken);
            return IdentityResult.Success;
        }

        public Task<string> GetRoleIdAsync(IdentityRole role, CancellationToken cancellationToken) => Task.FromResult(role.Id.ToString());

        public Task<string?> GetRoleNameAsync(IdentityRole role, CancellationToken cancellationToken) => Task.FromResult<string?>(role.Name);

        public Task SetRoleNameAsync(IdentityRole role, string? roleName, CancellationToken cancellationToken)
        {
            role.Name = roleName!;
            return Task.CompletedTask;
        }

        public Task<string?> GetNormalizedRoleNameAsync(IdentityRole role, CancellationToken cancellationToken) =>
            Task.FromResult<string?>(role.NormalizedName);

        public Task SetNormalizedRoleNameAsync(IdentityRole role, string? normalizedName, CancellationToken cancellationToken)
        {
            role.NormalizedName = normalizedName!;
            return Task.CompletedTask;
        }

        public async Task<IdentityRole?> FindByIdAsync(string roleId, CancellationToken cancellationToken) =>
            Guid.TryParse(roleId, out var id) ? await RoleRepository.FindAsync(id, cancellationToken: cancellationToken) : null;

        public async Task<IdentityRole?> FindByNameAsync(string normalizedRoleName, CancellationToken cancellationToken) =>
            await (await RoleRepository.GetQueryableAsync()).FirstOrDefaultAsync(r => r.NormalizedName == normalizedRoleName, cancellationToken);

        public void Dispose()
        {
        }
    }
}
