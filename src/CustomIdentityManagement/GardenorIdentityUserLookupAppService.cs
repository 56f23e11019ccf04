/*
 * Extends ABP's identity user integration service with a lookup of users by email. ExposeServices
 * together with ReplaceServices registers this class in place of the stock integration service
 * under four types, including its own interface. Email lookups go through the configured lookup
 * normalizer before the repository query, so stored and requested addresses are compared in one
 * normalized form.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Identity;
using Volo.Abp;
using Volo.Abp.Application.Services;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Identity;
using Volo.Abp.Identity.Integration;
using Volo.Abp.ObjectMapping;
using Volo.Abp.Users;

namespace gardenor.lims.adminpanel.CustomIdentityManagement;

[ExposeServices(
   typeof(IGardenorIdentityUserLookupAppService),
   typeof(IIdentityUserIntegrationService),
   typeof(IdentityUserIntegrationService),
   typeof(GardenorIdentityUserLookupAppService)
)]
[Dependency(ReplaceServices = true)]
public class GardenorIdentityUserLookupAppService : IdentityUserIntegrationService, IGardenorIdentityUserLookupAppService
{
    private IIdentityUserRepository IdentityUserRepository;
    private ILookupNormalizer LookupNormalizer;
    public GardenorIdentityUserLookupAppService(IdentityUserRepositoryExternalUserLookupServiceProvider userLookupServiceProvider, IIdentityUserRepository identityUserRepository, ILookupNormalizer lookupNormalizer, IUserRoleFinder userRoleFinder) : base(userRoleFinder, userLookupServiceProvider)
    {
        IdentityUserRepository = identityUserRepository;
        LookupNormalizer = lookupNormalizer;
    }

    public async Task<UserData?> FindByEmailAsync(string email)
    {
        var user = await IdentityUserRepository.FindByNormalizedEmailAsync(LookupNormalizer.NormalizeEmail(email));

        // A missing user yields null rather than an exception; a found user is converted to ABP
        // user data and wrapped in a UserData.
        return user == null ? null : new UserData(user.ToAbpUserData());
    }
}
