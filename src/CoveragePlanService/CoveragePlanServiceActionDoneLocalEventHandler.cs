/*
 * Handles the local event raised after an action on a coverage plan's service by writing an
 * action-log entry to that plan. It loads the plan, builds a log value object from the event data
 * plus the plan's code and name, and passes both to the manager to attach. If either step fails,
 * the errors are logged as critical and the handler returns normally instead of throwing. It also
 * adds tenant and plan ids to the logging scope.
 */
using gardenor.lims.adminpanel.CoveragePlan;
using gardenor.lims.adminpanel.Enums;
using gardenor.lims.adminpanel.LocalEventArgs.CoveragePlanService;
using gardenor.lims.adminpanel.Localization;
using gardenor.lims.shared;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Volo.Abp.EventBus;

namespace gardenor.lims.adminpanel.CoveragePlanService
{
    public class CoveragePlanServiceActionDoneLocalEventHandler(
        ICoveragePlanManager coveragePlanManager
        , IStringLocalizer<adminpanelResource> localizer)
        : LocalEventHandlerBase<CoveragePlanServiceActionDoneLocalEventHandler, CoveragePlanServiceActionDoneEto>
    {
        private readonly ICoveragePlanManager CoveragePlanManager = coveragePlanManager;
        private readonly IStringLocalizer<adminpanelResource> Localizer = localizer;

        public override async Task ProcessEventAsync(CoveragePlanServiceActionDoneEto eventData, string? tenantName)
        {
            var coveragePlan = await CoveragePlanManager.GetAsync(eventData.CoveragePlanId);
            // When the plan cannot be loaded, no log entry is built and the event is dropped after
            // the critical log.
            if (coveragePlan.IsFailed)
            {
                Logger.LogCritical(
                    "Unable to Get Coverage Plan, The Following Errors were Detected: {errors}, Service: {service}, Handler: {handler}",
                    coveragePlan.Errors, nameof(CoveragePlanServiceActionDoneLocalEventHandler),
                    nameof(HandleEventAsync));
                return;
            }

            // CreationTime is the moment of handling in UTC, not a time carried by the event. The
            // description is looked up by the action's numeric byte value, so an action whose
            // value is 3 reads the resource key "CoveragePlanLogActionEnum:3".
            var coveragePlanLogValueObject = CoveragePlanLogValueObject.Create(new()
            {
                LogType = LogTypeEnum.ActionLog,
                CreationTime = DateTime.UtcNow,
                CreatorId = eventData.CreatorId,
                CreatorName = eventData.CreatorName,
                CoveragePlanId = eventData.CoveragePlanId,
                CoveragePlanCode = coveragePlan.Value.Code,
                CoveragePlanName = coveragePlan.Value.Name,
                Action = eventData.Action,
                ChangedValue = eventData.ChangedValue,
                OldValue = eventData.OldValue,
                UpdatedValue = eventData.UpdatedValue,
                ServiceId = eventData.ServiceId,
                ServiceCode = eventData.ServiceCode,
                ServiceHISCode = eventData.ServiceHISCode,
                ServiceName = eventData.ServiceName,
                ActionDescription = Localizer[$"CoveragePlanLogActionEnum:{(byte)eventData.Action}"]
            });

            // This call is synchronous and receives the loaded plan instance itself, not its id.
            var addLogResult = CoveragePlanManager.AddCoveragePlanLog(coveragePlan.Value, coveragePlanLogValueObject);
            if (addLogResult.IsFailed)
            {
                Logger.LogCritical(
                    "Unable to Add Coverage Plan Log, The Following Errors were Detected: {errors}, Service: {service}, Handler: {handler}",
                    addLogResult.Errors, nameof(CoveragePlanServiceActionDoneLocalEventHandler),
                    nameof(HandleEventAsync));
            }
        }

        protected override Dictionary<string, string> GetScopeInformation(CoveragePlanServiceActionDoneEto eventData)
        {
            // The base scope entries are extended, so log lines written while handling this event
            // also carry the tenant and coverage plan ids.
            var scopeInformation = base.GetScopeInformation(eventData);
            scopeInformation.Add("TenantId", eventData.TenantId.ToString());
            scopeInformation.Add("CoveragePlanId", eventData.CoveragePlanId.ToString());

            return scopeInformation;
        }
    }
}
