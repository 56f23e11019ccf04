/*
 * Records a log entry on a main price list whenever a service-level action on that list is
 * reported. It loads the price list and builds a localized description of the action. It then
 * packs the event details, with the list's own code and name, into a MainPriceListLogValueObject.
 * The manager attaches that object to the loaded list. A failure to attach is logged as critical
 * and not rethrown, so handling still completes.
 */
using gardenor.lims.adminpanel.LocalEventArgs.CoveragePlanService;
using gardenor.lims.adminpanel.MainPriceList;
using gardenor.lims.adminpanel.Localization;
using gardenor.lims.adminpanel.Args.MainPriceList;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using gardenor.lims.adminpanel.LocalEventArgs.MainPriceListService;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;

namespace gardenor.lims.adminpanel.MainPriceListService.EventHandlers;

public class MainPriceListServiceActionDoneLocalEventHandler: LocalEventHandlerBase<MainPriceListServiceActionDoneLocalEventHandler, MainPriceListServiceActionDoneEto>
{
    private readonly IMainPriceListManager MainPriceListManager;
    private readonly IStringLocalizer<adminpanelResource> Localizer;

    public MainPriceListServiceActionDoneLocalEventHandler(
        IMainPriceListManager mainPriceListManager, IStringLocalizer<adminpanelResource> localizer)
    {
        MainPriceListManager = mainPriceListManager;
        Localizer = localizer;
    }

    public override async Task ProcessEventAsync(MainPriceListServiceActionDoneEto eventData, string tenantName)
    {
        var mainPriceListResult = await MainPriceListManager.GetAsync(eventData.MainPriceListId);
        // The result is used without a failure check, so the list named by the event is expected
        // to exist.
        var mainPriceList = mainPriceListResult.Value;

        string actionDescription;

        // Check if action is RaiseMainPriceList and RaisePercentage has a value
        if (eventData.Action == Enums.MainPriceListLogActionEnum.RaiseMainPriceList &&
            eventData.RaisePercentage.HasValue)
        {
            // The resource key is built from the action's numeric enum value, and the percentage
            // is passed as a format argument; a raise of 10 supplies the string "10" to that
            // entry's text.
            actionDescription =
                Localizer[$"MainPriceListLogActionEnum:{(byte)eventData.Action}", eventData.RaisePercentage.ToString()];
        }
        else if (eventData.Action == Enums.MainPriceListLogActionEnum.DiscountMainPriceList &&
                 eventData.DiscountPersentage.HasValue)
        {
            // Same key pattern, with the discount percentage as the argument.
            actionDescription = Localizer[$"MainPriceListLogActionEnum:{(byte)eventData.Action}",
                eventData.DiscountPersentage.ToString()];
        }
        else
        {
            // Reached for every other action, and also for raise or discount events that carry no
            // percentage, so the entry is requested with no argument.
            actionDescription = Localizer[$"MainPriceListLogActionEnum:{(byte)eventData.Action}"];
        }

        // CreationTime is stamped when the event is handled, not taken from the event. Both
        // percentages are copied whatever the action, so the one that does not apply keeps
        // whatever the event carried.
        var mainPriceListLog = MainPriceListLogValueObject.Create(new CreateMainPriceListLogArgs
        {
            LogType = Enums.LogTypeEnum.Service,
            CreationTime = DateTime.UtcNow,

            CreatorId = eventData.CreatorId,
            CreatorName = eventData.CreatorName,

            MainPriceListId = mainPriceList.Id,
            MainPriceListCode = mainPriceList.Code,
            MainPriceListName = mainPriceList.Name,

            Action = eventData.Action,

            ServiceId = eventData.ServiceId,
            ServiceCode = eventData.ServiceCode,
            ServiceHISCode = eventData.ServiceHISCode,
            ServiceName = eventData.ServiceName,
            ServiceOldPrice = eventData.ServiceOldPrice,
            ServiceUpdatedPrice = eventData.ServiceUpdatedPrice,

            RaisePercentage = eventData.RaisePercentage,
            DiscountPersentage = eventData.DiscountPersentage,

            ActionDescription = actionDescription
        });

        // Attaching returns a result object instead of throwing, which is why its failure is
        // checked explicitly below.
        var result = MainPriceListManager.AddMainPriceListLog(mainPriceList, mainPriceListLog);
        if (result.IsFailed)
        {
            Logger.LogCritical("Unable to Add Coverage Plan Log, The Following Errors were Detected: {errors}, " +
                               "Service: {service}," +
                               " Handler: {handler}",
                result.Errors, nameof(MainPriceListServiceActionDoneLocalEventHandler), nameof(HandleEventAsync));
        }
    }

    protected override Dictionary<string, string> GetScopeInformation(MainPriceListServiceActionDoneEto eventData)
    {
        var scopeInformation = base.GetScopeInformation(eventData);

        // Extends the base scope entries with the event's tenant and price list ids; Add throws if
        // the base already supplied either key.
        scopeInformation.Add("TenantId", eventData.TenantId.ToString());

        scopeInformation.Add("MainPriceListId", eventData.MainPriceListId.ToString());

        return scopeInformation;
    }
}
