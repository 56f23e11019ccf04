// Stand-in for ABP's IdentityUserManager, IdentityRoleManager and AbpIdentityOptionsManager
// (Volo.Abp.Identity.Domain, not served by NuGet): ASP.NET Core Identity's managers over the stores
// in IdentityStores.cs, and IdentityOptions as ABP's dynamic options.
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Options;

namespace Volo.Abp.Identity
{
    public class IdentityUserManager : UserManager<IdentityUser>
    {
        public IdentityUserManager(
            IUserStore<IdentityUser> store,
            IOptions<IdentityOptions> optionsAccessor,
            IPasswordHasher<IdentityUser> passwordHasher,
            IEnumerable<IUserValidator<IdentityUser>> userValidators,
            IEnumerable<IPasswordValidator<IdentityUser>> passwordValidators,
            ILookupNormalizer keyNormalizer,
            IdentityErrorDescriber errors,
            IServiceProvider services,
            ILogger<UserManager<IdentityUser>> logger)
            : base(store, optionsAccessor, passwordHasher, userValidators, passwordValidators, keyNormalizer, errors, services, logger)
        {
        }

        public async Task<IdentityUser> GetByIdAsync(Guid id) =>
            await FindByIdAsync(id.ToString()) ?? throw new EntityNotFoundException(typeof(IdentityUser), id);
    }

    public class IdentityRoleManager : RoleManager<IdentityRole>
    {
        public IdentityRoleManager(
            IRoleStore<IdentityRole> store,
            IEnumerable<IRoleValidator<IdentityRole>> roleValidators,
            ILookupNormalizer keyNormalizer,
            IdentityErrorDescriber errors,
            ILogger<RoleManager<IdentityRole>> logger)
            : base(store, roleValidators, keyNormalizer, errors, logger)
        {
        }
    }

    // ABP applies its identity settings to the options in SetAsync(); this service defines no
    // identity settings, so the options stay as the identity module configures them.
    public class AbpIdentityOptionsManager : AbpDynamicOptionsManager<IdentityOptions>
    {
        public AbpIdentityOptionsManager(IOptionsFactory<IdentityOptions> factory) : base(factory)
        {
        }

        protected override Task OverrideOptionsAsync(string name, IdentityOptions options) => Task.CompletedTask;
    }
}
