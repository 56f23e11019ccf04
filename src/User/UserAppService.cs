/*
 * Declares the user application service with no members of its own.
 */
using Volo.Abp.Application.Services;

namespace gardenor.lims.adminpanel.User
{
    public class UserAppService : adminpanelAppService, IUserAppService
    {
    }
}
