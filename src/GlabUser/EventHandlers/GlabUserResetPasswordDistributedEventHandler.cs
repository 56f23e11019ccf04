/*
 * Applies a password reset from a distributed event to the local Glab user found by user name.
 * When the lookup fails or yields no user, the handler logs and returns without changing anything.
 * Otherwise the event's new password is sent as both the new and the confirmation value, so the
 * two always match.
 */
using shared.GlabUsers;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Volo.Abp.DependencyInjection;
using Volo.Abp.EventBus;
using Volo.Abp.Uow;

namespace gardenor.lims.adminpanel.GlabUser.EventHandlers;

public class GlabUserResetPasswordDistributedEventHandler
 : DistributedEventHandlerBase<GlabUserCreatedDistributedEventHandler, GlabUserResetPasswordEto>
{
    private readonly IGlabUserAppService GlabUserAppService;

    public GlabUserResetPasswordDistributedEventHandler(IGlabUserAppService glabUserAppService)
    {
        GlabUserAppService = glabUserAppService;
    }

    [UnitOfWork]
    public override async Task ProcessEventAsync(GlabUserResetPasswordEto eventData)
    {
        var glabUser = await GlabUserAppService.GetGlabUserByGlabUserNameAsync(eventData.UserName);

        if (!glabUser.IsSuccess
         || glabUser.Value is null)
        {
            Logger.LogDebug("Glab User With username: {username} Exists, Service : {service}, Method : {method}", eventData.UserName,
             nameof(GlabUserCreatedDistributedEventHandler), nameof(HandleEventAsync));
            return;
        }

        // The reset targets the local Id taken from the lookup. Only the user name links the event
        // to the stored user, and nothing else from the event identifies the record.
        var resetPasswordDto = new ResetPasswordDto
        {
            Id = glabUser.Value.Id,
            NewPassword = eventData.NewPassword,
            ConfirmPassword = eventData.NewPassword,
        };

        await GlabUserAppService.ResetPasswordAsync(resetPasswordDto);

        Logger.LogDebug("User updated password Successfully, Service : {service}, Method : {method}", nameof(GlabUserCreatedDistributedEventHandler), nameof(HandleEventAsync));
    }

}
