/*
 * Reacts to a deleted service by removing that service from the main price lists inside a unit of
 * work of its own. It also adds the tenant and service ids to the logging scope.
 */
using gardenor.lims.adminpanel.LocalEventArgs.Service;
using gardenor.lims.adminpanel.MainPriceListService;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.Uow;

namespace gardenor.lims.adminpanel.Service.EventHandlers
{
    public class ServiceDeletedLocalEventHandler
        : LocalEventHandlerBase<ServiceDeletedLocalEventHandler, ServiceDeletedLocalEto>
    {
        private readonly IMainPriceListServiceManager MainPriceListServiceManager;
        private readonly IUnitOfWorkManager UnitOfWorkManager;
        public ServiceDeletedLocalEventHandler(IMainPriceListServiceManager mainPriceListServiceManager, IUnitOfWorkManager unitOfWorkManager)
        {
            MainPriceListServiceManager = mainPriceListServiceManager;
            UnitOfWorkManager = unitOfWorkManager;
        }
        public override async Task ProcessEventAsync(ServiceDeletedLocalEto eventData, string tenantName)
        {
            // requiresNew opens a separate unit of work, so these deletions are saved at
            // CompleteAsync apart from any surrounding unit of work; if the delete call throws,
            // CompleteAsync is never reached.
            using (var uow = UnitOfWorkManager.Begin(requiresNew: true))
            {
                var result = await MainPriceListServiceManager.DeleteMainPriceListsServiceAsync(eventData.ServiceId);
                if (result.IsSuccess)
                    Logger.LogInformation("Main Price Lists' Service Name Deleted Successfully, Service : {service}, Method : {method}", nameof(ServiceDeletedLocalEventHandler), nameof(HandleEventAsync));
                // The unit of work is completed even when the delete result has failed; only a
                // success is logged.
                await uow.CompleteAsync();
            }
        }

        protected override Dictionary<string, string> GetScopeInformation(ServiceDeletedLocalEto eventData)
        {
            var scopeInfo = base.GetScopeInformation(eventData);
            // Dictionary.Add throws if the base scope already holds either key.
            scopeInfo.Add("TenantId", eventData.TenantId.ToString());
            scopeInfo.Add("ServiceId", eventData.ServiceId.ToString());
            return scopeInfo;
        }
    }

}
