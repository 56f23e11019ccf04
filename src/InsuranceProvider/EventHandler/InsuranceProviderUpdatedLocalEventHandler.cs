/*
 * Copies an updated insurance provider's details into the coverage plans that reference it. Inside
 * a unit of work, ProcessEventAsync first updates the plans' provider id, code and name, then
 * their linked requirements form. The first update must succeed, or a BusinessException is thrown.
 * The second update's failure is not raised; only its success is logged. GetScopeInformation adds
 * the tenant and provider ids to the base handler's scope data.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using FluentResults;
using gardenor.lims.adminpanel.CoveragePlan;
using gardenor.lims.adminpanel.LocalEventArgs.InsuranceProvider;
using Microsoft.Extensions.Logging;
using Volo.Abp;
using Volo.Abp.Domain.Entities.Events.Distributed;
using Volo.Abp.EventBus;
using Volo.Abp.EventBus.Distributed;
using Volo.Abp.EventBus.Local;
using Volo.Abp.Uow;

namespace gardenor.lims.adminpanel.InsuranceProvider.EventHandler
{
    public class InsuranceProviderUpdatedLocalEventHandler : LocalEventHandlerBase<InsuranceProviderUpdatedLocalEventHandler, InsuranceProviderUpdatedEto>
    {
        private readonly ICoveragePlanManager CoveragePlanManager;

        public InsuranceProviderUpdatedLocalEventHandler(ICoveragePlanManager coveragePlanManager)
        {
            CoveragePlanManager = coveragePlanManager;
        }


        [UnitOfWork]
        public override async Task ProcessEventAsync(InsuranceProviderUpdatedEto eventData, string tenantName)
        {
            // The errors are joined with commas for the exception message. For example, errors "A"
            // and "B" give "A,B".
            var result = await CoveragePlanManager.UpdateCoveragePlanInsuranceProviderAsync(eventData.InsuranceProviderId, eventData.InsuranceProviderCode, eventData.InsuranceProviderName);
            // A failure is raised, so the provider's update rolls back with it.
            if (result.IsFailed) throw new BusinessException(message: result.Errors.JoinAsString(","));
            Logger.LogInformation("Coverage Plan Provider Value Object Updated {service}", nameof(InsuranceProviderUpdatedLocalEventHandler));
            // The form id and name from the event may be null when the provider no longer has a
            // form.
            Result linkedReqFormUpdateResult = await CoveragePlanManager.UpdateCoveragePlanLinkedRequirementsFormAsync(eventData.InsuranceProviderId, eventData.LinkedRequirementsFormId, eventData.LinkedRequirementsFormName);
            // A failed form update is neither logged nor thrown, so the event completes and the
            // provider fields updated above are still committed with the unit of work.
            if (linkedReqFormUpdateResult.IsSuccess)
                Logger.LogInformation("Coverage Plan Linked Requirements Form Value Object Updated {service}", nameof(InsuranceProviderUpdatedLocalEventHandler));
        }

        protected override Dictionary<string, string> GetScopeInformation(InsuranceProviderUpdatedEto eventData)
        {
            var data = base.GetScopeInformation(eventData);
            // Dictionary.Add throws on a key the base data already holds.
            data.Add("TenantId", eventData.TenantId.ToString());
            data.Add("ProviderId", eventData.InsuranceProviderId.ToString());
            return data;
        }
    }
}
