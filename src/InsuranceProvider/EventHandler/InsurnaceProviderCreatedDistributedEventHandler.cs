/*
 * Handles the distributed event announcing a new insurance provider by building a
 * CreateInsuranceProviderDto from it and passing that to the insurance provider app service.
 * Before that it makes sure a Cairo region and a default provider category exist, creating the
 * country, state, city and region chain or the category when a lookup fails, and puts their ids
 * and names in the DTO. Contract dates left at DateTime.MinValue are replaced with defaults, and
 * several fields are fixed values rather than event data. The whole run is one unit of work;
 * exceptions are logged and rethrown, while a failed create result is only logged.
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
using Volo.Abp.Uow;

namespace gardenor.lims.adminpanel.InsuranceProvider.EventHandler;

public class InsurnaceProviderCreatedDistributedEventHandler : DistributedEventHandlerBase<InsurnaceProviderCreatedDistributedEventHandler, InsuranceProviderCreatedEto>
{
    private IInsuranceProviderAppService _insuranceProviderAppService;
    public InsurnaceProviderCreatedDistributedEventHandler(IInsuranceProviderAppService insuranceProviderAppService)
    {
        _insuranceProviderAppService = insuranceProviderAppService;
    }


    [UnitOfWork]
    public override async Task ProcessEventAsync(InsuranceProviderCreatedEto eventData)
    {
        // Every exception is logged and rethrown, so the unit of work keeps nothing of a failed
        // event and the event bus does not take it as handled.
        try
        {
            // Region and category are resolved first because the DTO below needs their ids and
            // names.
            var region = await SearchOrCreateAddress();
            var providerCategory = await GetOrCreateProviderCategory();
            // A contract whose expiry is on or before its start is registered as inactive. This
            // check runs before the MinValue defaults below; two unset dates get valid defaults
            // and are no such contract.
            if (eventData.ContractExpireDate <= eventData.ContractStartDate && eventData.ContractStartDate != DateTime.MinValue)
            {
                eventData.IsActive = false;
            }
            // An unset start becomes the current UTC time and an unset expiry becomes today's date
            // plus one month; the payment type, portal access, address line and phone number are
            // fixed rather than taken from the event.
            var provider = new CreateInsuranceProviderDto
            {
                Name = eventData.Name,
                Code = eventData.Code,
                IsActive = eventData.IsActive,
                AutoRenewal=eventData.AutoRenewal,
                PaymentType = Enums.PaymentTypeEnum.MasterPayerSubsidization,
                PortalLoginAccess = true,
                PortalLoginPassword=eventData.PortalLoginPassword,
                ContractStartDate = eventData.ContractStartDate == DateTime.MinValue ? DateTime.UtcNow : eventData.ContractStartDate,
                ContractExpireDate = eventData.ContractExpireDate == DateTime.MinValue ? DateTime.Today.AddMonths(1) : eventData.ContractExpireDate,
                MaximumCoverageLimitPatientPerMonth= eventData.MaximumCoverageLimitPatientPerMonth,
                MaximumCoverageLimitPerRequest= eventData.MaximumCoverageLimitPerRequest,
                MaximumServicesNumber = eventData.MaximumServicesNumber,
                MaximumRequestLimitPerPatient= eventData.MaximumRequestLimitPerPatient,
                VisitMinimumPaidPercentage = (decimal)eventData.VisitMinimumPaidPercentage,
                Address = new Shared.CreateUpdateAddressDto
                {
                    RegionId = region.Id,
                    RegionName = region.RegionName,
                    CityName = region.CityName,
                    CountryName = region.CountryName,
                    StateName= region.StateName
                },
                AddressLine="Egypt",
                PhoneNumber= "01211111111",
                ProviderCategoryId=providerCategory.Id,
                ProviderCategoryName = providerCategory.Name
            };
            var createResult = await _insuranceProviderAppService.CreateAsync(provider, true);
            if (createResult.IsFailed)
            {
                Logger.LogCritical("Insurance Provider Create Failed, Service : {service}, Method : {method} , Errors: {errors}", nameof(InsurnaceProviderCreatedDistributedEventHandler), nameof(HandleEventAsync), createResult.Errors);
                // Returning instead of throwing lets the unit of work complete, so any country,
                // state, city, region or category created earlier in this run is kept even though
                // no provider was added.
                return;
            }

            Logger.LogDebug("Insurance Provider Added Successfully, Service : {service}, Method : {method}", nameof(InsurnaceProviderCreatedDistributedEventHandler), nameof(HandleEventAsync));


        }
        catch (Exception ex)
        {

            Logger.LogCritical("Insurance Provider Create Failed, Service : {service}, Method : {method} , Errors: {errors}", nameof(InsurnaceProviderCreatedDistributedEventHandler), nameof(HandleEventAsync), ex.Message);
            throw;
        }
    }

    protected override Dictionary<string, string> GetScopeInformation(InsuranceProviderCreatedEto eventData)
    {
        // Adds the tenant name and the provider code to the base scope data; Dictionary.Add throws
        // ArgumentException if the base already holds either key.
        Dictionary<string, string> data = base.GetScopeInformation(eventData);
        data.Add("TenantName", eventData.TenantName);
        data.Add("InsuranceProviderCode", eventData.Code);
        return data;

    }



    private async Task<RegionDto> SearchOrCreateAddress()
    {
        // Services are resolved lazily at call time, so the handler's constructor needs only the
        // insurance provider app service.
        var _regionAppService = LazyServiceProvider.LazyGetRequiredService<IRegionAppService>();
        var _stateAppService = LazyServiceProvider.LazyGetRequiredService<IStateAppService>();
        var _cityAppService = LazyServiceProvider.LazyGetRequiredService<ICityAppService>();
        var _countryAppService = LazyServiceProvider.LazyGetRequiredService<ICountryAppService>();

        // Only a region named Cairo is looked up; when it is found, nothing else is checked or
        // created.
        var region = await _regionAppService.GetRegionByNameAsync("Cairo");
        if (region.IsFailed)
        {
            //create region
            var country = await _countryAppService.CreateAsync(new Country.CreateCountryDto { CountryName = "Egypt" });
            var countryName = country.Value.CountryName;
            var countryId = country.Value.Id;



            // Each create takes the id and name returned by the previous one, so country, state,
            // city and region must be created in this order.
            var state = await _stateAppService.CreateAsync(new CreateStateDto
            {
                CountryName = countryName,
                CountryId = countryId,
                StateName = "Cairo"
            });
            var stateName = state.Value.StateName;
            var stateId = state.Value.Id;

            var city = await _cityAppService.CreateAsync(new CreateCityDto
            {
                CountryId = countryId,
                CountryName = countryName,
                CityName = "Cairo",
                StateName = stateName,
                StateId = stateId
            });

            var cityName = city.Value.CityName;
            var cityId = city.Value.Id;
            region = await _regionAppService.CreateAsync(new CreateRegionDto
            {
                CountryId = countryId,
                CountryName = countryName,
                CityName = cityName,
                StateName = stateName,
                StateId = stateId,
                CityId = cityId,
                RegionName = "Cairo"
            });
        }
        return region.ValueOrDefault;

    }

    private async Task<ProviderCategoryDto> GetOrCreateProviderCategory()
    {
        var _providerCategoryAppService = LazyServiceProvider.LazyGetRequiredService<IProviderCategoryAppService>();

        // A category is created only when the default lookup fails; either the found one or the
        // created one is returned through ValueOrDefault.
        var category = await _providerCategoryAppService.GetDefaultProviderCategoryAsync();
        if (category.IsFailed)
        {
            //create default category
            category = await _providerCategoryAppService.CreateAsync(new CreateUpdateProviderCategoryDto
            {
                Name = "System Default Category"
            });
        }
        return category.ValueOrDefault;
    }
}
