/*
 * Declares a paged, filtered user list whose rows carry each user's role ids.
 */
namespace gardenor.lims.adminpanel.Identity;

public interface IGardenorIdentityUserAppService : IApplicationService
{
    Task<PagedResultDto<IdentityUserWithRolesDto>> GardenorGetListAsync(IdentityUserGetListDto input);
}
