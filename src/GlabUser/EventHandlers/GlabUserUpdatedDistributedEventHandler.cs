/*
 * Synchronises a local Glab user with a distributed user-updated event, acting as an upsert keyed
 * by the user code. If a user with that code exists, it is updated in place by its local Id. If
 * not, a new user is created from the same event data. The closing log message is written for
 * either branch.
 */
using System.Collections.Generic;
using shared.GlabUsers;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Volo.Abp.DependencyInjection;
using Volo.Abp.EventBus;
using Volo.Abp.Uow;

namespace gardenor.lims.adminpanel.GlabUser.EventHandlers;

public class GlabUserUpdatedDistributedEventHandler
 : DistributedEventHandlerBase<GlabUserUpdatedDistributedEventHandler, GlabUserUpdatedEto>
{
    private readonly IGlabUserAppService GlabUserAppService;

    public GlabUserUpdatedDistributedEventHandler(IGlabUserAppService glabUserAppService)
    {
        GlabUserAppService = glabUserAppService;
    }

    [UnitOfWork]
    public override async Task ProcessEventAsync(GlabUserUpdatedEto eventData)
    {
        var result = await GlabUserAppService.GetGlabUserByGlabCodeAsync(eventData.Code);


        // This uses the same existence test as the created handler: a failed lookup and a success
        // with no value both take the create branch.
        if (result.IsSuccess && result.ValueOrDefault is not null)
        {
            // A null phone in the event keeps the stored number instead of overwriting it. Email
            // and UserPhoto have no such fallback and take the event's values even when null.
            await GlabUserAppService.UpdateGlabUserAsync(result.Value.Id, new UpdateGlabUserDto
            {
                Code = eventData.Code,
                UserName = eventData.UserName,
                GivenName = eventData.Name,
                IsActive = eventData.IsActive,
                PhoneNumber = eventData.PhoneNumber ?? result.Value.PhoneNumber,
                Email = eventData.Email,
                UserPhoto = eventData.UserPhoto,
            }, true);
        }
        else
        {
            // Creation here also carries the event password, which the update branch never sends.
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
        }
        Logger.LogDebug("Glab User Added Successfully, Service : {service}, Method : {method}", nameof(GlabUserUpdatedDistributedEventHandler), nameof(HandleEventAsync));
    }

    protected override Dictionary<string, string> GetScopeInformation(GlabUserUpdatedEto eventData)
    {
        var result = base.GetScopeInformation(eventData);
        result.Add("TenantName", eventData.TenantName);
        result.Add("GlabUserCode", eventData.Code);
        return result;
    }
}
