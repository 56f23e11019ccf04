/*
 * Reloads a service after a local "service updated" event and copies its current fields into the
 * main price list and coverage plan copies of that service. ProcessEventAsync runs three steps in
 * order: fetch the entity, update main price lists, then update coverage plan services. A failed
 * step is logged as critical and ends the handler, so coverage plans are touched only when the
 * price list update succeeded. GetScopeInformation adds the tenant and service ids to the base
 * scope dictionary.
 */
using FluentResults;
using gardenor.lims.adminpanel.Args.CoveragePlanService;
using gardenor.lims.adminpanel.Args.MainPriceListService;
using gardenor.lims.adminpanel.CoveragePlanService;
using gardenor.lims.adminpanel.Enums;
using gardenor.lims.adminpanel.LocalEventArgs.Service;
using gardenor.lims.adminpanel.MainPriceListService;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.Uow;

namespace gardenor.lims.adminpanel.Service.EventHandlers
{
    public class ServiceUpdatedEventHandler : LocalEventHandlerBase<ServiceUpdatedEventHandler, ServiceUpdatedLocalEto>
    {
        private readonly IServiceManager ServiceManager;
        private readonly IMainPriceListServiceManager MainPriceListServiceManager;
        private readonly ICoveragePlanServiceManager CoveragePlanServiceManager;

        public ServiceUpdatedEventHandler(IMainPriceListServiceManager mainPriceListServiceManager
            , IServiceManager serviceManager
            , ICoveragePlanServiceManager coveragePlanServiceManager)
        {
            MainPriceListServiceManager = mainPriceListServiceManager;
            ServiceManager = serviceManager;
            CoveragePlanServiceManager = coveragePlanServiceManager;
        }

        /// <summary>
        /// ABP's UnitOfWork attribute runs the whole method inside one unit of work, so the lookup
        /// and both manager updates share it.
        /// </summary>
        [UnitOfWork]
        public override async Task ProcessEventAsync(ServiceUpdatedLocalEto eventData, string tenantName)
        {
            // The event supplies only the id. Every field value below is read fresh from the
            // stored entity, so the copies match the service as it is now, not as the event saw
            // it.
            Result<ServiceEntity> serviceEntity = await ServiceManager.GetAsync(eventData.ServiceId);
            if (serviceEntity.IsFailed)
            {
                Logger.LogCritical("Unable to Find Service Entity With Id: {id}, The Following Errors were Detected: {errors}", eventData.ServiceId, serviceEntity.Errors);
                return;
            }

            // Price list copies get the identifying fields plus all six flags: discountable,
            // pre-authorization, refundable, taxable, printable and profile.
            var updateArgs = new UpdateServiceValueObjectArgs()
            {
                Id = eventData.ServiceId,
                Code = serviceEntity.Value.Code,
                HISCode = serviceEntity.Value.HISCode,
                Name = serviceEntity.Value.Name,
                ServiceType = serviceEntity.Value.ServiceType,
                Discountable = serviceEntity.Value.Discountable,
                PreAuthorization = serviceEntity.Value.PreAuthorization,
                Refundable = serviceEntity.Value.Refundable,
                Taxable = serviceEntity.Value.Taxable,
                IsPrintable = serviceEntity.Value.IsPrintable,
                IsProfile = serviceEntity.Value.IsProfile

            };

            Result result = await MainPriceListServiceManager.UpdateMainPriceListsServiceAsync(updateArgs);

            if (result.IsFailed)
            {
                // The service and handler placeholders take the class name and the name
                // HandleEventAsync, which is the text that appears in the log.
                Logger.LogCritical("Unable to Update Main Price Lists' Services, The Following Errors were Detected: {errors}, Service: {service}, Handler: {handler}",
                                   result.Errors,
                                   nameof(ServiceUpdatedEventHandler),
                                   nameof(HandleEventAsync));
                // Returning here skips the coverage plan update entirely.
                return;
            }

            Logger.LogInformation("Main Price Lists' Services Updated Successfully, Service : {service}, Method : {method}",
                                  nameof(ServiceUpdatedEventHandler),
                                  nameof(HandleEventAsync));

            // Coverage plan copies carry a narrower set: identity, name, type, printable and
            // profile, with none of the discount, pre-authorization, refund or tax flags.
            CreateUpdateCoveragePlanServiceValueObjectArgs args = new CreateUpdateCoveragePlanServiceValueObjectArgs()
            {
                ServiceId = eventData.ServiceId,
                ServiceCode = serviceEntity.Value.Code,
                ServiceHisCode = serviceEntity.Value.HISCode,
                ServiceName = serviceEntity.Value.Name,
                ServiceType = serviceEntity.Value.ServiceType,
                IsPrintable = serviceEntity.Value.IsPrintable,
                IsProfile = serviceEntity.Value.IsProfile,
            };
            // Reached only after the service lookup and the price list update both succeeded.
            Result coveragePlanResult = await CoveragePlanServiceManager.CoveragePlanServicesUpdateDataAsync(args);
            if (coveragePlanResult.IsFailed)
            {
                Logger.LogCritical("Unable to Update Coverage Plan Services, The Following Errors were Detected: {errors}, Service: {service}, Handler: {handler}",
                    coveragePlanResult.Errors,
                    nameof(ServiceUpdatedEventHandler),
                    nameof(HandleEventAsync));
                return;
            }

            Logger.LogInformation("Coverage Plan Services Updated {service}", nameof(ServiceUpdatedEventHandler));
        }

        protected override Dictionary<string, string> GetScopeInformation(ServiceUpdatedLocalEto eventData)
        {
            Dictionary<string, string> scopeInformation = base.GetScopeInformation(eventData);

            // Dictionary.Add throws if the key already exists, so the base result must not already
            // hold TenantId or ServiceId.
            scopeInformation.Add("TenantId", eventData.TenantId.ToString());
            scopeInformation.Add("ServiceId", eventData.ServiceId.ToString());

            return scopeInformation;
        }
    }
}
