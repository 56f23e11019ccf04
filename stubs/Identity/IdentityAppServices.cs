// Stand-in for ABP's identity application layer (Volo.Abp.Identity.Application and
// .Application.Contracts, not served by NuGet): creating, updating and deleting users, listing and
// creating roles, the user lookup service, and the integration service that other services use to
// find users, with the DTO members the code uses.
using System.Linq.Dynamic.Core;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.Options;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Users;

namespace Volo.Abp.Identity
{
    public class IdentityUserCreateDto
    {
        public string UserName { get; set; }

        public string Email { get; set; }

        public string? PhoneNumber { get; set; }

        public bool IsActive { get; set; }

        public string[]? RoleNames { get; set; }

        public string Password { get; set; }
    }

    public class IdentityUserUpdateDto
    {
        public string UserName { get; set; }

        public string Email { get; set; }

        public string? PhoneNumber { get; set; }

        // Empty keeps the current password.
        public string? Password { get; set; }
    }

    /// <summary>
    /// In this stub the DTO carries only the id; ABP's also returns the user's name, e-mail, phone
    /// number and state.
    /// </summary>
    public class IdentityUserDto : EntityDto<Guid>
    {
    }

    public interface IIdentityUserAppService : IApplicationService
    {
        Task<IdentityUserDto> CreateAsync(IdentityUserCreateDto input);

        Task<IdentityUserDto> UpdateAsync(Guid id, IdentityUserUpdateDto input);

        Task DeleteAsync(Guid id);
    }

    /// <summary>
    /// ABP guards this service and each of its methods with identity user permissions; this stub
    /// checks none.
    /// </summary>
    public class IdentityUserAppService : ApplicationService, IIdentityUserAppService
    {
        private readonly IdentityUserManager UserManager;
        private readonly IOptions<IdentityOptions> IdentityOptions;

        public IdentityUserAppService(IdentityUserManager userManager, IOptions<IdentityOptions> identityOptions)
        {
            UserManager = userManager;
            IdentityOptions = identityOptions;
        }

        public async Task<IdentityUserDto> CreateAsync(IdentityUserCreateDto input)
        {
            await IdentityOptions.SetAsync();
            var user = new IdentityUser(GuidGenerator.Create(), input.UserName, input.Email, CurrentTenant.Id);
            user.SetPhoneNumber(input.PhoneNumber, false);
            user.SetIsActive(input.IsActive);
            (await UserManager.CreateAsync(user, input.Password)).CheckErrors();
            if (input.RoleNames != null)
            {
                (await UserManager.AddToRolesAsync(user, input.RoleNames)).CheckErrors();
            }

            return new IdentityUserDto { Id = user.Id };
        }

        public async Task<IdentityUserDto> UpdateAsync(Guid id, IdentityUserUpdateDto input)
        {
            await IdentityOptions.SetAsync();
            var user = await UserManager.GetByIdAsync(id);
            (await UserManager.SetUserNameAsync(user, input.UserName)).CheckErrors();
            if (!string.Equals(user.Email, input.Email, StringComparison.InvariantCultureIgnoreCase))
            {
                (await UserManager.SetEmailAsync(user, input.Email)).CheckErrors();
            }

            if (user.PhoneNumber != input.PhoneNumber)
            {
                user.SetPhoneNumber(input.PhoneNumber, false);
            }

            (await UserManager.UpdateAsync(user)).CheckErrors();
            if (!string.IsNullOrEmpty(input.Password))
            {
                (await UserManager.RemovePasswordAsync(user)).CheckErrors();
                (await UserManager.AddPasswordAsync(user, input.Password)).CheckErrors();
            }

            return new IdentityUserDto { Id = user.Id };
        }

        // An unknown id is left alone.
        public async Task DeleteAsync(Guid id)
        {
            // ABP refuses to let the current user delete their own account; this stub has no such
            // check.
            var user = await UserManager.FindByIdAsync(id.ToString());
            if (user != null)
            {
                (await UserManager.DeleteAsync(user)).CheckErrors();
            }
        }
    }

    public class GetIdentityRolesInput : PagedAndSortedResultRequestDto
    {
        public string? Filter { get; set; }
    }

    public class IdentityRoleCreateDto
    {
        public string Name { get; set; }

        public bool IsDefault { get; set; }

        public bool IsPublic { get; set; }
    }

    public class IdentityRoleDto : EntityDto<Guid>
    {
        public string Name { get; set; }
    }

    public interface IIdentityRoleAppService : IApplicationService
    {
        Task<PagedResultDto<IdentityRoleDto>> GetListAsync(GetIdentityRolesInput input);

        Task<IdentityRoleDto> CreateAsync(IdentityRoleCreateDto input);
    }

    public class IdentityRoleAppService : ApplicationService, IIdentityRoleAppService
    {
        private readonly IdentityRoleManager RoleManager;
        private readonly IRepository<IdentityRole, Guid> RoleRepository;

        public IdentityRoleAppService(IdentityRoleManager roleManager, IRepository<IdentityRole, Guid> roleRepository)
        {
            RoleManager = roleManager;
            RoleRepository = roleRepository;
        }

        // The filter matches part of the name; roles come by name unless a sorting is given.
        public async Task<PagedResultDto<IdentityRoleDto>> GetListAsync(GetIdentityRolesInput input)
        {
            var query = (await RoleRepository.GetQueryableAsync())
                .WhereIf(!string.IsNullOrWhiteSpace(input.Filter), r => r.Name.Contains(input.Filter!) || r.NormalizedName.Contains(input.Filter!));
            var totalCount = await AsyncExecuter.CountAsync(query);
            query = query.OrderBy(string.IsNullOrWhiteSpace(input.Sorting) ? nameof(IdentityRole.Name) : input.Sorting)
                .Skip(input.SkipCount).Take(input.MaxResultCount);
            var roles = await AsyncExecuter.ToListAsync(query);
            return new PagedResultDto<IdentityRoleDto>(totalCount, roles.Select(r => new IdentityRoleDto { Id = r.Id, Name = r.Name }).ToList());
        }

        public async Task<IdentityRoleDto> CreateAsync(IdentityRoleCreateDto input)
        {
            var role = new IdentityRole(GuidGenerator.Create(), input.Name, CurrentTenant.Id)
            {
                IsDefault = input.IsDefault,
                IsPublic = input.IsPublic
            };
            (await RoleManager.CreateAsync(role)).CheckErrors();
            return new IdentityRoleDto { Id = role.Id, Name = role.Name };
        }
    }

    public interface IIdentityUserLookupAppService : IApplicationService
    {
    }

    /// <summary>
    /// Has no members in this stub; ABP's lookup service finds users by id or user name, and
    /// searches and counts them.
    /// </summary>
    public class IdentityUserLookupAppService : ApplicationService, IIdentityUserLookupAppService
    {
    }

    public interface IUserRoleFinder
    {
    }

    public class UserRoleFinder : IUserRoleFinder, ITransientDependency
    {
    }

    // Looks users up for the integration service, by id or by user name.
    public class IdentityUserRepositoryExternalUserLookupServiceProvider : ITransientDependency
    {
        private readonly IIdentityUserRepository UserRepository;
        private readonly ILookupNormalizer LookupNormalizer;

        public IdentityUserRepositoryExternalUserLookupServiceProvider(IIdentityUserRepository userRepository, ILookupNormalizer lookupNormalizer)
        {
            UserRepository = userRepository;
            LookupNormalizer = lookupNormalizer;
        }

        /// <summary>
        /// ABP's provider also searches and counts users and takes cancellation tokens; this stub
        /// only finds one user.
        /// </summary>
        public async Task<IUserData?> FindByIdAsync(Guid id) =>
            (await UserRepository.FindAsync(id, includeDetails: false))?.ToAbpUserData();

        public async Task<IUserData?> FindByUserNameAsync(string userName) =>
            (await UserRepository.FindByNormalizedUserNameAsync(LookupNormalizer.NormalizeName(userName)))?.ToAbpUserData();
    }

    internal static class IdentityResultExtensions
    {
        // A failed identity operation stops the call with the errors' descriptions.
        public static void CheckErrors(this IdentityResult result)
        {
            if (!result.Succeeded)
            {
                // ABP throws its own identity result exception with localized messages; this stub
                // throws a user-friendly exception that joins the plain descriptions.
                throw new UserFriendlyException(string.Join(" ", result.Errors.Select(e => e.Description)));
            }
        }
    }
}

namespace Volo.Abp.Identity.Integration
{
    /// <summary>
    /// ABP's integration service also returns a user's role names, and searches and counts users;
    /// this stub has only the two lookups.
    /// </summary>
    public interface IIdentityUserIntegrationService : IApplicationService
    {
        Task<UserData> FindByIdAsync(Guid id);

        Task<UserData> FindByUserNameAsync(string userName);
    }

    // Both lookups return null for an unknown user.
    public class IdentityUserIntegrationService : ApplicationService, IIdentityUserIntegrationService
    {
        protected IdentityUserRepositoryExternalUserLookupServiceProvider UserLookupServiceProvider { get; }

        // ABP reads role names through the role finder; nothing here asks for them.
        public IdentityUserIntegrationService(IUserRoleFinder userRoleFinder, IdentityUserRepositoryExternalUserLookupServiceProvider userLookupServiceProvider)
        {
            UserLookupServiceProvider = userLookupServiceProvider;
        }

        public virtual async Task<UserData> FindByIdAsync(Guid id) =>
            await UserLookupServiceProvider.FindByIdAsync(id) is { } userData ? new UserData(userData) : null;

        public virtual async Task<UserData> FindByUserNameAsync(string userName) =>
            await UserLookupServiceProvider.FindByUserNameAsync(userName) is { } userData ? new UserData(userData) : null;
    }
}
