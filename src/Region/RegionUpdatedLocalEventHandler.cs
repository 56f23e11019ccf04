/*
 * Propagates a changed region's names to the record types that store a copy of them. When a
 * region-updated event arrives, the handler sends the region id plus the region, city, state and
 * country names to the branch, organization, doctor, insurance provider and patient managers in
 * that order. Each call is awaited before the next one starts. Each successful update is logged. A
 * failed result is not logged and does not stop the remaining updates, while an exception thrown
 * by any manager ends the sequence. Log scopes for the event also carry the tenant and region ids.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FluentResults;
using gardenor.lims.adminpanel.Args.Branch;
using gardenor.lims.adminpanel.Args.DoctorArgs;
using gardenor.lims.adminpanel.Args.InsuranceProvider;
using gardenor.lims.adminpanel.Args.Organization;
using gardenor.lims.adminpanel.Args.PatientArgs;
using gardenor.lims.adminpanel.Branch;
using gardenor.lims.adminpanel.Doctor;
using gardenor.lims.adminpanel.InsuranceProvider;
using gardenor.lims.adminpanel.LocalEventArgs.Region;
using gardenor.lims.adminpanel.Organization;
using gardenor.lims.adminpanel.Patient;
using Microsoft.Extensions.Logging;

namespace gardenor.lims.adminpanel.Region
{
   /// <summary>
   /// Dependencies arrive through the primary constructor and are copied into the readonly fields
   /// below.
   /// </summary>
   public class RegionUpdatedLocalEventHandler(IRegionManager regionManager, IBranchManager branchManager, IOrganizationManager organizationManager, IInsuranceProviderManager insuranceProviderManager, IDoctorManager doctorManager, IPatientManager patientManager)
       : LocalEventHandlerBase<RegionUpdatedLocalEventHandler, RegionUpdatedLocalEto>
   {

        private readonly IRegionManager RegionManager = regionManager;
        private readonly IBranchManager BranchManager = branchManager;
        private readonly IPatientManager PatientManager = patientManager;
        private readonly IOrganizationManager OrganizationManager = organizationManager;
        private readonly IInsuranceProviderManager InsuranceProviderManager = insuranceProviderManager;
        private readonly IDoctorManager DoctorManager = doctorManager;
        /// <summary>
        /// The five argument objects are filled the same way from the event, so each manager
        /// receives the same region id and names; how each manager uses them is decided inside that
        /// manager.
        /// </summary>
        public override async Task ProcessEventAsync(RegionUpdatedLocalEto eventData, string tenantName)
        {
            var updateBranchRegionArgs = new UpdateBranchRegionArgs()
            {
                RegionId = eventData.RegionId,
                RegionName = eventData.RegionName,
                CityName = eventData.CityName,
                StateName = eventData.StateName,
                CountryName = eventData.CountryName,
            };
            // Branches are updated first; a failed result here skips only the success log line.
            var branchResult = await BranchManager.UpdateBranchRegionAsync(updateBranchRegionArgs);
            if (branchResult.IsSuccess)
            {
                // The log arguments fill the service and method placeholders with the handler's
                // type name and the HandleEventAsync name.
                Logger.LogInformation("Branch Region Updated Successfully, Service : {service}, Method : {method}",
                nameof(RegionUpdatedLocalEventHandler),
                nameof(HandleEventAsync));
            }

            var updateOrganizationRegionArgs = new UpdateOrganizationAddressArgs()
            {
                RegionId = eventData.RegionId,
                RegionName = eventData.RegionName,
                CityName = eventData.CityName,
                StateName = eventData.StateName,
                CountryName = eventData.CountryName,
            };
            // Organization addresses are updated even if the branch update failed, because no
            // result is checked for failure.
            var organizationResult = await OrganizationManager.UpdateOrganizationAddressAsync(updateOrganizationRegionArgs);
            if (organizationResult.IsSuccess)
            {
                Logger.LogInformation("Organization Region Updated Successfully, Service : {service}, Method : {method}",
                nameof(RegionUpdatedLocalEventHandler),
                nameof(HandleEventAsync));
            }

            var updateDoctorRegionArgs = new UpdateDoctorAddressArgs()
            {
                RegionId = eventData.RegionId,
                RegionName = eventData.RegionName,
                CityName = eventData.CityName,
                StateName = eventData.StateName,
                CountryName = eventData.CountryName,
            };
            // Doctors are updated next, whatever the earlier outcomes were.
            var doctorResult = await DoctorManager.UpdateDoctorAddressAsync(updateDoctorRegionArgs);
            if (doctorResult.IsSuccess)
            {
                Logger.LogInformation("Doctor Region Updated Successfully, Service : {service}, Method : {method}",
                nameof(RegionUpdatedLocalEventHandler),
                nameof(HandleEventAsync));
            }

            var updateInsuranceProviderAddressArgs = new UpdateInsuranceProviderAdressArgs()
            {
                RegionId = eventData.RegionId,
                RegionName = eventData.RegionName,
                CityName = eventData.CityName,
                StateName = eventData.StateName,
                CountryName = eventData.CountryName,
            };
            // Insurance providers are updated fourth, again without regard to earlier failures.
            var insuranceProviderResult = await InsuranceProviderManager.UpdateInsuranceProviderAddressAsync(updateInsuranceProviderAddressArgs);
            if (insuranceProviderResult.IsSuccess)
            {
                Logger.LogInformation("Insurance Provider Region Updated Successfully, Service : {service}, Method : {method}",
                nameof(RegionUpdatedLocalEventHandler),
                nameof(HandleEventAsync));
            }

            var updatePatientAddressArgs = new UpdatePatientAdressArgs()
            {
                RegionId = eventData.RegionId,
                RegionName = eventData.RegionName,
                CityName = eventData.CityName,
                StateName = eventData.StateName,
                CountryName = eventData.CountryName,
            };
            // Patients are updated last, so an exception from any earlier manager leaves them
            // unchanged.
            var PatientResult = await PatientManager.UpdatePatientAddressAsync(updatePatientAddressArgs);
            if (PatientResult.IsSuccess)
            {
                Logger.LogInformation("Patient Region Updated Successfully, Service : {service}, Method : {method}",
                nameof(RegionUpdatedLocalEventHandler),
                nameof(HandleEventAsync));
            }
        }

         protected override Dictionary<string, string> GetScopeInformation(RegionUpdatedLocalEto eventData)
         {
             // Starts from the base scope entries and adds TenantId and RegionId as strings.
             // Dictionary.Add throws if the base already holds either key, so those keys must not
             // come from the base.
             var scopeInformation = base.GetScopeInformation(eventData);
             scopeInformation.Add(nameof(eventData.TenantId), eventData.TenantId.ToString());
             scopeInformation.Add(nameof(eventData.RegionId), eventData.RegionId.ToString());
             return scopeInformation;
         }
    }
}
