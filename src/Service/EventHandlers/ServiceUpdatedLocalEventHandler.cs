/*
 * Handles an updated service by re-reading the stored service and copying its current codes, name,
 * type and flags into the main price list service entries and then into the coverage plan
 * services. The event supplies only the service id; every copied value comes from the entity
 * loaded here. If the service cannot be loaded or the price list update fails, the handler stops
 * before the coverage plans are touched. A coverage plan failure is only logged. The handler also
 * adds the tenant and service ids to the logging scope.
 */
using FluentResults;
using gardenor.lims.adminpanel.Args.MainPriceListService;
using gardenor.lims.adminpanel.CoveragePlanService;
using gardenor.lims.adminpanel.LocalEventArgs.Service;
using gardenor.lims.adminpanel.MainPriceListService;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.Uow;
using UpdateServiceValueObjectArgs=gardenor.lims.adminpanel.Args.MainPriceListService.UpdateServiceValueObjectArgs;
using gardenor.lims.adminpanel.Args.CoveragePlanService;

namespace gardenor.lims.adminpanel.Service.EventHandlers
{
    public class ServiceUpdatedLocalEventHandler : LocalEventHandlerBase<ServiceUpdatedLocalEventHandler, ServiceUpdatedLocalEto>
    {
        private readonly IServiceManager ServiceManager;
        private readonly IMainPriceListServiceManager MainPriceListServiceManager;
        private readonly ICoveragePlanServiceManager CoveragePlanServiceManager;
        public ServiceUpdatedLocalEventHandler(IMainPriceListServiceManager mainPriceListServiceManager, IServiceManager serviceManager, ICoveragePlanServiceManager coveragePlanServiceManager)
        {
            MainPriceListServiceManager = mainPriceListServiceManager;
            ServiceManager = serviceManager;
            CoveragePlanServiceManager = coveragePlanServiceManager;
        }


        /// <summary>
        /// UnitOfWork runs the whole handler in one unit of work, so the price list and coverage
        /// plan changes are saved together when the method ends without an exception.
        /// </summary>
        [UnitOfWork]
        public override async Task ProcessEventAsync(ServiceUpdatedLocalEto eventData, string tenantName)
        {
            // Get Original Service
            Result<ServiceEntity> serviceEntity = await ServiceManager.GetAsync(eventData.ServiceId);

            // A missing service is logged as critical with its id and errors, and the handler
            // returns without touching any dependent data.
            if (serviceEntity.IsFailed)
            {
                Logger.LogCritical(
                    message: "Unable to Find Service Entity With Id: {id}, The Following Errors were Detected: {errors}",
                    args: new object[] { eventData.ServiceId, serviceEntity.Errors });
                return;
            }

            // Prepare Update Arguments
            UpdateServiceValueObjectArgs updateArgs = new()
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
                IsProfile = serviceEntity.Value.IsProfile,
                IsActive = serviceEntity.Value.IsActive
            };

            // Update Main Price List Service Entities With Service Id
            Result result = await MainPriceListServiceManager.UpdateMainPriceListsServiceAsync(updateArgs);

            // A failed price list update returns here, so the coverage plan update below is
            // skipped for this event.
            if (result.IsFailed)
            {
                Logger.LogCritical(
                    message: "Unable to Update Main Price Lists' Services, The Following Errors were Detected: {errors}, Service: {service}, Handler: {handler}",
                    args: new object[] { result.Errors, nameof(ServiceUpdatedLocalEventHandler), nameof(HandleEventAsync) });
                return;
            }

            Logger.LogInformation(
                message: "Main Price Lists' Services Updated Successfully, Service : {service}, Method : {method}",
                args: new object[] { nameof(ServiceUpdatedLocalEventHandler), nameof(HandleEventAsync) });
            
            // update master coverage 
            CreateUpdateCoveragePlanServiceValueObjectArgs args = new()
            {
                ServiceId = eventData.ServiceId,
                ServiceCode = serviceEntity.Value.Code,
                ServiceHisCode = serviceEntity.Value.HISCode,
                ServiceName = serviceEntity.Value.Name,
                ServiceType = serviceEntity.Value.ServiceType,
                IsPrintable= serviceEntity.Value.IsPrintable,
                IsProfile= serviceEntity.Value.IsProfile,
                IsActive= serviceEntity.Value.IsActive
            };

            // The coverage plan arguments carry eight values: the twelve price list values minus
            // Discountable, PreAuthorization, Refundable and Taxable.
            Result coveragePlanResult = await CoveragePlanServiceManager.CoveragePlanServicesUpdateDataAsync(args: args);
            if (coveragePlanResult.IsFailed)
                Logger.LogCritical(message: "Unable to Update Coverage Plan Services, The Following Errors were Detected: {errors}, Service: {service}, Handler: {handler}",
                    args: new object[] { coveragePlanResult.Errors, nameof(ServiceUpdatedLocalEventHandler), nameof(HandleEventAsync) });
            // This information line is written whether or not the coverage plan update succeeded,
            // because the failure check above only logs.
            Logger.LogInformation(message: "Coverage Plan Services Updated {service}",
                args: [nameof(ServiceUpdatedLocalEventHandler)]);
        }

        protected override Dictionary<string, string> GetScopeInformation(ServiceUpdatedLocalEto eventData)
        {
            var scopeInfo = base.GetScopeInformation(eventData);
            // As in the delete handler, Add throws if the base scope already contains TenantId or
            // ServiceId.
            scopeInfo.Add("TenantId", eventData.TenantId.ToString());
            scopeInfo.Add("ServiceId", eventData.ServiceId.ToString());
            return scopeInfo;
        }
    }
}
