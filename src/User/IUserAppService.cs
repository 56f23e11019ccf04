/*
 * Contract for the user application service; it declares no operations.
 */
namespace gardenor.lims.adminpanel.User;

public interface IUserAppService : IApplicationService
{
}
