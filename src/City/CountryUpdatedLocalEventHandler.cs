/*
 * Pushes a country's new name onto the states, cities and regions stored under that country when a
 * country-updated local event arrives. For each kind, it first fetches the records by country id.
 * It calls the bulk rename only when that fetch returns at least one record, and it logs only when
 * the rename reports success. The three kinds run one after another in a fixed order. A failed
 * rename is neither logged nor retried, and the next kind is still processed.
 */
using gardenor.lims.adminpanel.LocalEventArgs.Country;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ConstrainedExecution;
using System.Threading.Tasks;
using Volo.Abp.DependencyInjection;
using gardenor.lims.adminpanel.Region;
using gardenor.lims.adminpanel.State;

namespace gardenor.lims.adminpanel.City;

public class CountryUpdatedLocalEventHandler
  : LocalEventHandlerBase<CountryUpdatedLocalEventHandler, CountryUpdatedLocalEto>
{

  private readonly IStateManager StateManager;
  private readonly ICityManager CityManager;
  private readonly IRegionManager RegionManager;

  public CountryUpdatedLocalEventHandler(IStateManager stateManager, ICityManager cityManager, IRegionManager regionManager)
  {
    StateManager = stateManager;
    CityManager = cityManager;
    RegionManager = regionManager;
  }

  /// <summary>
  /// The three blocks share one shape: fetch, check for any record, rename, log. The check means no
  /// rename call is made for a kind that has no records under this country.
  /// </summary>
  public override async Task ProcessEventAsync(CountryUpdatedLocalEto eventData, string tenantName)
  {
    var states = (await StateManager.GetAllByCountryIdAsync(eventData.CountryId)).ValueOrDefault;
    if (states.Any())
    {
      var result = await StateManager.UpdateStatesCountryNameAsync(eventData.CountryId, eventData.CountryName);
      if (result.IsSuccess)
        Logger.LogInformation("States Country Name Updated Successfully, Service : {service}, Method : {method}", nameof(CountryUpdatedLocalEventHandler), "HandleEventAsync");
    }

    var cities = (await this.CityManager.GetAllByCountryIdAsync(eventData.CountryId)).ValueOrDefault;      
    if (cities!.Any())
    {      
      var result = await CityManager.UpdateCitiesCountryNameAsync(eventData.CountryId, eventData.CountryName);
      if (result.IsSuccess)
        Logger.LogInformation("Cities Country Name Updated Successfully, Service : {service}, Method : {method}", nameof(CountryUpdatedLocalEventHandler), "HandleEventAsync");      
    }

    var regions = (await RegionManager.GetAllByCountryIdAsync(eventData.CountryId)).ValueOrDefault;
    if (regions.Any())
    {
      var result = await RegionManager.UpdateRegionsCountryNameAsync(eventData.CountryId, eventData.CountryName);
      if (result.IsSuccess)
        Logger.LogInformation("Regions Country Name Updated Successfully, Service : {service}, Method : {method}", nameof(CountryUpdatedLocalEventHandler), "HandleEventAsync");
    }
  }

  /// <summary>
  /// Adds the tenant and country ids to the base scope entries so log lines written while the event
  /// is handled carry them. Dictionary.Add throws if the base dictionary already holds either key.
  /// </summary>
  protected override Dictionary<string,string> GetScopeInformation(CountryUpdatedLocalEto eventData)
  {
    var scopeInformation = base.GetScopeInformation(eventData);
    scopeInformation.Add("TenantId", eventData.TenantId.ToString());
    scopeInformation.Add("CountryId", eventData.CountryId.ToString());
    return scopeInformation;
  }

}
