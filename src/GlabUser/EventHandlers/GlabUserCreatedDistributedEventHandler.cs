/*
 * Handles a distributed user-created event by creating a local Glab user unless one with the same
 * code already exists. The existence check needs both a successful result and a non-null value, so
 * a success that carries no user still leads to a create. A missing phone number is replaced by a
 * fixed default number.
 */
using System.Collections.Generic;
using shared.GlabUsers;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Volo.Abp.DependencyInjection;
using Volo.Abp.EventBus;
using Volo.Abp.Uow;

namespace gardenor.lims.adminpanel.GlabUser.EventHandlers;

public class GlabUserCreatedDistributedEventHandler
 : DistributedEventHandlerBase<GlabUserCreatedDistributedEventHandler, GlabUserCreatedEto>
{
    private readonly IGlabUserAppService GlabUserAppService;

    public GlabUserCreatedDistributedEventHandler(IGlabUserAppService glabUserAppService)
    {
        GlabUserAppService = glabUserAppService;
    }

    [UnitOfWork]
    public override async Task ProcessEventAsync(GlabUserCreatedEto eventData)
    {
        var glabUser = await GlabUserAppService.GetGlabUserByGlabCodeAsync(eventData.Code);

        if (glabUser.IsSuccess
         && glabUser.ValueOrDefault is not null)
        {
            Logger.LogDebug("Glab User With Code: {code} Exists, Service : {service}, Method : {method}", eventData.Code,
             nameof(GlabUserCreatedDistributedEventHandler), nameof(HandleEventAsync));
            return;
        }

        // The new user's active flag comes from the event rather than being forced on. Code, user
        // name, password, email and photo pass straight through, and the event's Name fills
        // GivenName.
        await GlabUserAppService.CreateGlabUserAsync(new CreateGlabUserDto
        {
            Code = eventData.Code,
            UserName = eventData.UserName,
            GivenName = eventData.Name,
            IsActive = eventData.IsActive,
            PhoneNumber = eventData.PhoneNumber ?? "01000000000",
            Password = eventData.Password,
            Email = eventData.Email,
            UserPhoto = eventData.UserPhoto,
        }, false);
        Logger.LogDebug("User Added Successfully, Service : {service}, Method : {method}", nameof(GlabUserCreatedDistributedEventHandler), nameof(HandleEventAsync));
    }

    protected override Dictionary<string, string> GetScopeInformation(GlabUserCreatedEto eventData)
    {
        var result = base.GetScopeInformation(eventData);
        // Adds the tenant and the user code to the base scope. Dictionary.Add throws if either key
        // is already present.
        result.Add("TenantName", eventData.TenantName);
        result.Add("GlabUserCode", eventData.Code);
        return result;
    }
}
