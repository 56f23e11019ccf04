/*
 * Handles the local event raised when a state changes by copying the new state name onto the
 * cities and regions that reference that state. Cities are handled first, then regions. Each step
 * fetches the records by state id and calls the bulk update only when at least one exists. A
 * failed update is not logged and does not stop the region step.
 */
using gardenor.lims.adminpanel.City;
using gardenor.lims.adminpanel.LocalEventArgs.State;
using gardenor.lims.adminpanel.Region;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.EventBus;

namespace gardenor.lims.adminpanel.State
{
    public class StateUpdatedLocalEventHandler
        : LocalEventHandlerBase<StateUpdatedLocalEventHandler, StateUpdatedLocalEto>
    {
        private readonly ICityManager CityManager;
        private readonly IRegionManager RegionManager;


        public StateUpdatedLocalEventHandler(
            ICityManager cityManager,
            IRegionManager regionManager          
            )
        {
            CityManager = cityManager;
            RegionManager = regionManager;
        }

        public override async Task ProcessEventAsync(
            StateUpdatedLocalEto eventData, 
            string tenantName)
        {
            // *********************** Update City StateName by StateId *****************************
            var cityResult = await CityManager.GetAllByStateIdAsync(eventData.StateId);
            // ValueOrDefault is read instead of Value, so a failed lookup does not throw at this
            // point.
            var cities = cityResult.ValueOrDefault;
            // The bulk update is skipped when the state has no cities, so no write is attempted
            // with nothing to change.
            if (cities.Any())
            {
                var result = await CityManager.UpdateCitiesStateNameAsync(
                    eventData.StateId, eventData.StateName);
                // Only success is logged; processing goes on to regions whatever the city result
                // was.
                if (result.IsSuccess)
                {
                    Logger.LogInformation("Cities State Name Updated Successfully, Service : {service}, Method : {method}",
                     nameof(StateUpdatedLocalEventHandler), nameof(this.HandleEventAsync));
                }
            }

            // *********************** Update Region StateName by StateId *****************************
            var regionResult = await RegionManager.GetAllByStateIdAsync(eventData.StateId);
            var regions = regionResult.ValueOrDefault;
            // Regions follow the same rule as cities: the update runs only when the lookup
            // returned at least one region.
            if (regions.Any())
            {
                var result = await RegionManager.UpdateRegionsStateNameAsync(
                    eventData.StateId, eventData.StateName);
                if (result.IsSuccess)
                {
                    Logger.LogInformation("Regions State Name Updated Successfully, Service : {service}, Method : {method}",
                     nameof(StateUpdatedLocalEventHandler), nameof(this.HandleEventAsync));
                }
            }            

        }

        /// <summary>
        /// Adds tenant and state ids to the dictionary built by the base class. Dictionary.Add
        /// throws if the base already holds either key.
        /// </summary>
        protected override Dictionary<string, string> GetScopeInformation(StateUpdatedLocalEto eventData)
        {
            var information = base.GetScopeInformation(eventData);
            information.Add("TenantId", eventData.TenantId.ToString());
            information.Add("StateId", eventData.StateId.ToString());
            return information;
        }



    }


}
