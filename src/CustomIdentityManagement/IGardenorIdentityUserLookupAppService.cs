using Volo.Abp.Identity.Integration;
using Volo.Abp.Users;

namespace gardenor.lims.adminpanel.CustomIdentityManagement;

/// <summary>
/// The identity integration service's lookups by id and user name, and a lookup by e-mail; each
/// returns null for an unknown user.
/// </summary>
public interface IGardenorIdentityUserLookupAppService : IIdentityUserIntegrationService
{
    Task<UserData?> FindByEmailAsync(string email);
}
