/*
 * Removes every coverage plan that belongs to a deleted insurance provider. ProcessEventAsync runs
 * in a unit of work: it reads the ids of matching plans from the coverage plan manager's
 * queryable, then deletes them with one DeleteManyAsync call. GetScopeInformation adds the tenant
 * and provider ids to the base handler's scope data.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FluentResults;
using gardenor.lims.adminpanel.CoveragePlan;
using gardenor.lims.adminpanel.LocalEventArgs.InsuranceProvider;
using Microsoft.Extensions.Logging;
using Volo.Abp.Domain.Entities.Events.Distributed;
using Volo.Abp.EventBus;
using Volo.Abp.EventBus.Distributed;
using Volo.Abp.EventBus.Local;
using Volo.Abp.Uow;

namespace gardenor.lims.adminpanel.InsuranceProvider.EventHandler
{
    public class InsuranceProviderDeletedLocalEventHandler : LocalEventHandlerBase<InsuranceProviderDeletedLocalEventHandler, InsuranceProviderDeletedEto>
    {
        private readonly ICoveragePlanManager CoveragePlanManager;

        public InsuranceProviderDeletedLocalEventHandler(ICoveragePlanManager coveragePlanManager)
        {
            CoveragePlanManager = coveragePlanManager;
        }


        [UnitOfWork]
        public override async Task ProcessEventAsync(InsuranceProviderDeletedEto eventData, string tenantName)
        {
            // ToList runs the query before the delete starts. If no plan matches, an empty id list
            // is passed on.
            var coveragePlanIds = (await CoveragePlanManager.GetQueryableAsync()).Where(x => x.InsuranceProvider.InsuranceProviderId == eventData.InsuranceProviderId).Select(x => x.Id).ToList();
            await CoveragePlanManager.DeleteManyAsync(coveragePlanIds);
            Logger.LogInformation("Provider Coverage Plans Deleted {service}", nameof(InsuranceProviderDeletedLocalEventHandler));
        }

        protected override Dictionary<string, string> GetScopeInformation(InsuranceProviderDeletedEto eventData)
        {
            var data = base.GetScopeInformation(eventData);
            // Dictionary.Add throws if the base data already holds this key, so these keys must
            // not also be added by the base method.
            data.Add("TenantId", eventData.TenantId.ToString());
            data.Add("ProviderId", eventData.InsuranceProviderId.ToString());
            return data;
        }
    }
}
