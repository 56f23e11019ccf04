/*
 * Handles a distributed insurance-provider-updated event as an upsert keyed by the provider code.
 * ProcessEventAsync looks the provider up by code. When it is found, an update built from the
 * event is sent. When the lookup fails, a region and a provider category are obtained first, and
 * created if absent, and then the provider is created with defaults for missing contract dates.
 * Failed create or update results are logged and end the handler without throwing, while
 * exceptions are logged and rethrown. The helper methods resolve their services lazily, and the
 * whole handler runs in one unit of work.
 */
using gardenor.lims.adminpanel.City;
using gardenor.lims.adminpanel.Country;
using gardenor.lims.adminpanel.EventArgs.InsuranceProvider;
using gardenor.lims.adminpanel.ProviderCategory;
using gardenor.lims.adminpanel.Region;
using gardenor.lims.adminpanel.State;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.EventBus;
using Volo.Abp.EventBus.Distributed;
using Volo.Abp.Uow;

namespace gardenor.lims.adminpanel.InsuranceProvider.EventHandler
{
    public class InsuranceProviderUpdatedDistributedEventHandler : DistributedEventHandlerBase<InsuranceProviderUpdatedDistributedEventHandler, InsuranceProviderUpdatedDistributedEto>
    {
        /// <summary>
        /// Used for all three provider calls: the lookup by code, the create and the update.
        /// </summary>
        private IInsuranceProviderAppService _insuranceProviderAppService;

        public InsuranceProviderUpdatedDistributedEventHandler(IInsuranceProviderAppService insuranceProviderAppService)
        {
            _insuranceProviderAppService = insuranceProviderAppService;
        }

        /// <summary>
        /// Handles the event for a Insurance Provider Updated Successfully
        /// </summary>
        [UnitOfWork]
        public override async Task ProcessEventAsync(InsuranceProviderUpdatedDistributedEto eventData)
        {
            try
            {
                // The event carries no local provider id, so the code in the event is the only key
                // that ties it to a stored provider.
                var existingProvider = await _insuranceProviderAppService.GetInsuranceProviderByGlabCodeAsync(eventData.Code);
                // A failed lookup is treated as "provider does not exist yet", so the handler
                // switches from updating to creating. The critical log records the lookup errors
                // before the create attempt.
                if (existingProvider.IsFailed)
                {
                    //Failed to get the Provider. Using Logger.
                    Logger.LogCritical("Insurance Provider Retrieval For Update Failed, Service : {service}, Method : {method} , Errors: {errors}", nameof(InsuranceProviderUpdatedDistributedEventHandler), nameof(HandleEventAsync), existingProvider.Errors);


                    Logger.LogInformation("Attempting to create insurance provider : {service}, Method : {method}", nameof(InsuranceProviderUpdatedDistributedEventHandler), nameof(HandleEventAsync));

                    // The region and category must exist before the create DTO is built, because
                    // their ids and names are copied into it.
                    var region = await SearchOrCreateAddress();
                    var providerCategory = await GetOrCreateProviderCategory();

                    // A contract whose expiry is not after its start is stored as inactive. This
                    // check runs before default dates are filled in; two unset dates get valid
                    // defaults and are no such contract.
                    if (eventData.ContractExpireDate <= eventData.ContractStartDate && eventData.ContractStartDate != default)
                    {
                        eventData.IsActive = false;
                    }

                    // Unset contract dates get defaults here: a default start becomes
                    // DateTime.UtcNow, and a default expiry becomes the local DateTime.Today plus
                    // one month. Payment type, portal access, address line and phone number are
                    // fixed values rather than taken from the event.
                    var createDto = new CreateInsuranceProviderDto()
                    {
                        Name = eventData.Name,
                        Code = eventData.Code,
                        IsActive = eventData.IsActive,
                        AutoRenewal = eventData.AutoRenewal,
                        //Financial section
                        PaymentType = adminpanel.Enums.PaymentTypeEnum.Cash,
                        //Portal section
                        PortalLoginAccess = true,
                        PortalLoginPassword = eventData.PortalLoginPassword,
                        MaximumCoverageLimitPatientPerMonth = eventData.MaximumCoverageLimitPatientPerMonth,
                        MaximumCoverageLimitPerRequest = eventData.MaximumCoverageLimitPerRequest,
                        MaximumServicesNumber = eventData.MaximumServicesNumber,
                        MaximumRequestLimitPerPatient = eventData.MaximumRequestLimitPerPatient,
                        VisitMinimumPaidPercentage = (decimal)eventData.VisitMinimumPaidPercentage,
                        ContractStartDate = (eventData.ContractStartDate == default ? DateTime.UtcNow : eventData.ContractStartDate),
                        ContractExpireDate = (eventData.ContractExpireDate == default ? DateTime.Today.AddMonths(1) : eventData.ContractExpireDate),
                        Address = new adminpanel.Shared.CreateUpdateAddressDto()
                        {
                            RegionId = region.Id,
                            RegionName = region.RegionName,
                            CityName = region.CityName,
                            CountryName = region.CountryName,
                            StateName = region.StateName,
                        },
                        AddressLine = "Egypt",
                        PhoneNumber = "01211111111",
                        ProviderCategoryId = providerCategory.Id,
                        ProviderCategoryName = providerCategory.Name,
                    };

                    // The second argument is passed as true, the same way the update call below
                    // passes isGlabUpdate.
                    var createResult = await _insuranceProviderAppService.CreateAsync(createDto, true);
                    // Both branches return, so the update code below runs only when the lookup by
                    // code succeeded.
                    if (createResult.IsFailed)
                    {
                        //Failed to create the Provider. Using Logger.
                        Logger.LogCritical("Insurance Provider Create Failed, Service : {service}, Method : {method} , Errors: {errors}", nameof(InsuranceProviderUpdatedDistributedEventHandler), nameof(HandleEventAsync), createResult.Errors);
                        return;
                    }
                    else
                    {
                        Logger.LogInformation("Insurance Provider Created Successfully, Service : {service}, Method : {method}", nameof(InsuranceProviderUpdatedDistributedEventHandler), nameof(HandleEventAsync));
                        return;
                    }





                }
                //Update Provider information
                var provider = new UpdateInsuranceProviderDto()
                {
                    Name = eventData.Name,
                    Code = eventData.Code,
                    IsActive = eventData.IsActive,
                    AutoRenewal = eventData.AutoRenewal,
                    //Portal section
                    PortalLoginAccess = true,
                    PortalLoginPassword = eventData.PortalLoginPassword,
                    MaximumCoverageLimitPatientPerMonth = eventData.MaximumCoverageLimitPatientPerMonth,
                    MaximumCoverageLimitPerRequest = eventData.MaximumCoverageLimitPerRequest,
                    MaximumServicesNumber = eventData.MaximumServicesNumber,
                    MaximumRequestLimitPerPatient = eventData.MaximumRequestLimitPerPatient,
                    VisitMinimumPaidPercentage = (decimal)eventData.VisitMinimumPaidPercentage,
                    //Contract date
                    ContractStartDate = eventData.ContractStartDate,
                    ContractExpireDate = eventData.ContractExpireDate,
                };


                // Only the fields set above are supplied. Address, category, phone number, payment
                // type and additional info are left at the DTO's defaults. The contract dates are
                // passed as received, with none of the default filling the create path uses.
                var updateResult = await _insuranceProviderAppService.UpdateAsync(existingProvider.Value.Id, provider, isGlabUpdate: true);
                if (updateResult.IsFailed)
                {
                    //Failed to update the Provider. Using Logger.
                    Logger.LogCritical("Insurance Provider Update Failed, Service : {service}, Method : {method} , Errors: {errors}", nameof(InsuranceProviderUpdatedDistributedEventHandler), nameof(HandleEventAsync), updateResult.Errors);
                    return;
                }
                else
                {
                    // A failed result is only logged, so the event is treated as handled and is
                    // not retried by an exception.
                    Logger.LogDebug("Insurance Provider Updated Successfully, Service : {service}, Method : {method}", nameof(InsuranceProviderUpdatedDistributedEventHandler), nameof(HandleEventAsync));
                    return;
                }
            }
            catch (System.Exception e)
            {
                //Unexpected failure. Using Logger.
                Logger.LogCritical("Insurance Provider Create Failed, Service : {service}, Method : {method} , Errors: {errors}", nameof(InsuranceProviderUpdatedDistributedEventHandler), nameof(HandleEventAsync), e.Message);
                // The rethrow lets the exception leave the unit of work, so its changes are not
                // committed, and the event bus sees the failure.
                throw;
            }
        }


        /// <summary>
        /// The scope data uses the tenant name and provider code, since this event identifies the
        /// provider by code rather than by id.
        /// </summary>
        protected override Dictionary<string, string> GetScopeInformation(InsuranceProviderUpdatedDistributedEto eventData)
        {
            var data = base.GetScopeInformation(eventData);
            data.Add("TenantName", eventData.TenantName);
            data.Add("InsuranceProviderCode", eventData.Code);
            return data;
        }

        /// <summary>
        ///  Retrieves the existing Cairo region if already created, otherwise creates a new Egypt country, Cairo state, Cairo city and Cairo region.
        /// </summary>
        /// <returns>RegionDto</returns>
        private async Task<RegionDto> SearchOrCreateAddress()
        {
            // These services are resolved only when this method runs, that is, only on the create
            // path.
            var _regionAppService = LazyServiceProvider.LazyGetRequiredService<IRegionAppService>();
            var _stateAppService = LazyServiceProvider.LazyGetRequiredService<IStateAppService>();
            var _cityAppService = LazyServiceProvider.LazyGetRequiredService<ICityAppService>();
            var _countryAppService = LazyServiceProvider.LazyGetRequiredService<ICountryAppService>();

            // A failed lookup by the fixed name leads to creating the whole chain: country, state,
            // city, then region.
            var region = await _regionAppService.GetRegionByNameAsync("Cairo");


            //Get create Address
            if (region.IsFailed)
            {
                // The order is required: the state needs the country id, the city needs the
                // country and state ids, and the region needs all three.
                var country = await _countryAppService.CreateAsync(new CreateCountryDto { CountryName = "Egypt" });
                // Reading Value on a failed FluentResults result throws, so a failed create in
                // this chain lands in the outer catch block of ProcessEventAsync, which logs and
                // rethrows.
                var countryName = country.Value.CountryName;
                var countryId = country.Value.Id;
                var state = await _stateAppService.CreateAsync(new CreateStateDto { CountryName = countryName, CountryId = countryId, StateName = "Cairo" });
                var stateName = state.Value.StateName;
                var stateId = state.Value.Id;
                var city = await _cityAppService.CreateAsync(new CreateCityDto { CountryId = countryId, CountryName = countryName, CityName = "Cairo", StateName = stateName, StateId = stateId });
                var cityName = city.Value.CityName;
                var cityId = city.Value.Id;
                region = await _regionAppService.CreateAsync(new CreateRegionDto { CountryId = countryId, CountryName = countryName, CityName = cityName, StateName = stateName, StateId = stateId, CityId = cityId, RegionName = "Cairo" });
            }
            // ValueOrDefault gives null for a failed result. The ! only suppresses the compiler's
            // nullable warning and adds no check.
            return region.ValueOrDefault!;
        }

        /// <summary>
        ///  Retrieves the existing default provider category if already created, otherwise creates a new System Default Category. 
        /// </summary>
        private async Task<adminpanel.ProviderCategory.ProviderCategoryDto> GetOrCreateProviderCategory()
        {
            var _providerCategoryAppService = LazyServiceProvider.LazyGetRequiredService<IProviderCategoryAppService>();
            // When no default category is found, one with a fixed name is created instead.
            var category = await _providerCategoryAppService.GetDefaultProviderCategoryAsync();
            if (category.IsFailed)
            {
                category = await _providerCategoryAppService.CreateAsync(new adminpanel.ProviderCategory.CreateUpdateProviderCategoryDto { Name = "System Default Category" });
            }
            // As with the region, a failed create yields null here, and the ! adds no runtime
            // check.
            return category.ValueOrDefault!;
        }
    }
}
