/*
 * Handles a distributed event reporting merged LIS doctors by deactivating the matching
 * admin-panel doctors. A first pass translates each source LIS doctor id into an admin-panel
 * doctor Guid through a mapping service, logging and skipping ids that have no mapping. A second
 * pass looks up each collected Guid and deactivates that doctor; each failure is logged per
 * doctor, so the remaining doctors are still processed. ProcessEventAsync catches and logs
 * exceptions instead of rethrowing them.
 */
using gardenor.lims.adminpanel.EventArgs.Doctor;
using GARDENOR.LIS.AntiCorruption.Services;
using Microsoft.Extensions.Logging;
using Volo.Abp.EventBus;
using Volo.Abp.Uow;

namespace gardenor.lims.adminpanel.Doctor.EventHandler
{
    public class DoctorMergedDistributedEventHandler : DistributedEventHandlerBase<DoctorMergedDistributedEventHandler, DoctorMergedEto>
    {
        private readonly IDoctorAppService _doctorAppService;

        public DoctorMergedDistributedEventHandler(IDoctorAppService doctorAppService)
        {
            _doctorAppService = doctorAppService;
        }

        /// <summary>
        /// Runs inside an ABP unit of work; because errors are swallowed below, the method
        /// completes normally and deactivations made before a failure are kept.
        /// </summary>
        [UnitOfWork]
        public override async Task ProcessEventAsync(DoctorMergedEto eventData)
        {
            try
            {
                // Mappings are all resolved before any doctor is changed.
                var sourceGuids = new List<Guid>();
                foreach (var lisDoctorId in eventData.SourceDoctorIds)
                {
                    try
                    {
                        // Resolved through the lazy service provider on each iteration; if the
                        // service is not registered, this throws and the catch below skips only
                        // this id.
                        var mappingResult = await LazyServiceProvider.LazyGetRequiredService<IDoctorMappingService>().GetByLisDoctorIdAsync(lisDoctorId);
                        if(mappingResult.IsFailed)
                        {
                            Logger.LogWarning("Doctor mapping not found for LIS doctor ID: {lisDoctorId}, Service : {service}, Method : {method}", lisDoctorId, nameof(DoctorMergedDistributedEventHandler), nameof(HandleEventAsync));
                            continue;
                        }
                        // Reached only after a successful lookup; a null Value would throw here
                        // and be logged by the catch below, and only this id is skipped.
                        sourceGuids.Add(mappingResult.Value!.ExternalDoctorId);
                    }
                    catch (Exception ex)
                    {
                        Logger.LogError(ex, "Error getting doctor mapping for LIS doctor ID: {lisDoctorId}, Service : {service}, Method : {method}", lisDoctorId, nameof(DoctorMergedDistributedEventHandler), nameof(HandleEventAsync));
                    }
                }

                foreach (var doctorGuid in sourceGuids)
                {
                    try
                    {
                        var doctor = await _doctorAppService.GetAsync(doctorGuid);
                        // Mapped doctors with no admin-panel record are skipped with a debug log,
                        // not a warning.
                        if (doctor.IsFailed)
                        {
                            Logger.LogDebug("Doctor not found in AdminPanel: {doctorGuid}, Service : {service}, Method : {method}", doctorGuid, nameof(DoctorMergedDistributedEventHandler), nameof(HandleEventAsync));
                            continue;
                        }

                        var deactivateResult = await _doctorAppService.ToggleUserActivationAsync(doctorGuid, false);
                        if (deactivateResult.IsFailed)
                        {
                            Logger.LogWarning("Failed to deactivate doctor: {doctorGuid}, Errors: {errors}, Service : {service}, Method : {method}", doctorGuid, deactivateResult?.Errors, nameof(DoctorMergedDistributedEventHandler), nameof(HandleEventAsync));
                            continue;
                        }

                        Logger.LogDebug("Doctor deactivated successfully: {doctorGuid}, Service : {service}, Method : {method}", doctorGuid, nameof(DoctorMergedDistributedEventHandler), nameof(HandleEventAsync));
                    }
                    catch (Exception ex)
                    {
                        Logger.LogError(ex, "Error deactivating doctor: {doctorGuid}, Service : {service}, Method : {method}", doctorGuid, nameof(DoctorMergedDistributedEventHandler), nameof(HandleEventAsync));
                    }
                }

                // Reports the count of source ids received, not how many doctors were deactivated,
                // because no success counter is kept.
                Logger.LogInformation("Doctors merge  doctors deactivated out of {total} source IDs, Service : {service}, Method : {method}", eventData.SourceDoctorIds.Count, nameof(DoctorMergedDistributedEventHandler), nameof(HandleEventAsync));
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Error processing doctors merge event, Service : {service}, Method : {method}", nameof(DoctorMergedDistributedEventHandler), nameof(HandleEventAsync));
            }
        }

        /// <summary>
        /// Extends the base handler's scope properties with the tenant name and the source doctor
        /// ids joined by commas with no spaces. Dictionary.Add throws ArgumentException if the base
        /// has already supplied either key.
        /// </summary>
        protected override Dictionary<string, string> GetScopeInformation(DoctorMergedEto eventData)
        {
            var properties = base.GetScopeInformation(eventData);
            properties.Add("TenantName", eventData.TenantName);
            properties.Add("DeletedDoctors", string.Join(",", eventData.SourceDoctorIds));
            return properties;
        }
    }
}
