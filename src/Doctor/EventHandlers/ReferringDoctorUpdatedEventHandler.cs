/*
 * Handles a distributed referring-doctor-updated event as an upsert keyed by the doctor's code. It
 * looks the doctor up through the app service and creates one from the payload when the lookup
 * fails or finds nothing. Otherwise it sends an update that merges event fields with stored ones.
 * Every outcome is only logged, never thrown, and the tenant name and doctor code are added to the
 * scope information.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Volo.Abp.Uow;
using gardenor.lims.adminpanel.Enums;
using gardenor.lims.adminpanel.EventArgs.Doctor;

namespace gardenor.lims.adminpanel.Doctor.EventHandlers
{
    public class ReferringDoctorUpdatedEventHandler : DistributedEventHandlerBase<ReferringDoctorUpdatedEventHandler, ReferringDoctorUpdatedEto>
    {
        private IDoctorAppService _doctorAppService;
        public ReferringDoctorUpdatedEventHandler(IDoctorAppService doctorAppService)
        {
            _doctorAppService = doctorAppService;
        }

        /// <summary>
        /// The lookup and the following create or update run inside one ABP unit of work.
        /// </summary>
        [UnitOfWork]
        public async override Task ProcessEventAsync(ReferringDoctorUpdatedEto eventData)
        {

            // The lookup uses the code carried in the event, so a code with no stored doctor takes
            // the create branch below.
            var doctorResult = await _doctorAppService.GetDoctorByGlabCodeAsync(eventData.Code);

            // A failed lookup and a successful one with no doctor are both treated as missing.
            // This check also guards the reads of doctorResult.Value further down.
            if (doctorResult.IsFailed || doctorResult.ValueOrDefault == null)
            {
                Logger.LogCritical("Doctor Code not found for update, will create one instead, Service : {service}, Method : {method}",
                    nameof(ReferringDoctorUpdatedEventHandler),
                    nameof(HandleEventAsync));

                // This builds the same request as the created-event handler: active, no financial
                // disclosure, a fixed license literal, and a fixed phone literal when Mobile is
                // null.
                CreateDoctorDto createDoctor = new()
                {
                    Name = eventData.Name,
                    Code = eventData.Code,
                    Password = eventData.Password,
                    IsActive = true,
                    Note = eventData.Note,
                    MedicalLicenseNumber = "Glab11111",
                    PhoneNumber = eventData.Mobile ?? "01211111111",
                    FinancialDisclosureType = FinancialDisclosureTypeEnum.NotDisclosure
                };

                var createResult = await _doctorAppService.CreateDoctorAsync(createDoctor);

                if (createResult.IsFailed)
                {
                    Logger.LogCritical("Doctor Create Failed, Service : {service}, Method : {method} , Errors: {errors}",
                        nameof(ReferringDoctorUpdatedEventHandler),
                        nameof(HandleEventAsync),
                        createResult.Errors);

                    return;
                }

                Logger.LogDebug("Doctor Created Successfully, Service : {service}, Method : {method}",
                 nameof(ReferringDoctorUpdatedEventHandler),
                 nameof(HandleEventAsync));

                // Stops after a successful create, so the update below only applies to a doctor
                // that already existed.
                return;
            }

            // IsActive and the license number are copied from the stored doctor, so this event
            // cannot change them. The phone falls back in order: event Mobile, then stored phone,
            // then a fixed literal. For example, a null Mobile with a stored phone keeps the
            // stored phone.
            UpdateDoctorDto doctor = new()
            {
                Name = eventData.Name,
                Code = eventData.Code,
                Password = eventData.Password,
                Note = eventData.Note,
                IsActive = doctorResult.Value.IsActive,
                MedicalLicenseNumber = doctorResult.Value.MedicalLicenseNumber,
                PhoneNumber = eventData.Mobile ?? doctorResult.Value.PhoneNumber ?? "01111111111",
            };

            var updateResult = await _doctorAppService.UpdateDoctorAsync(doctorResult.Value.Id, doctor, true);

            // An update failure is logged as critical and swallowed, just like a create failure.
            if (updateResult.IsFailed)
            {
                Logger.LogCritical("Doctor Update Failed, Service : {service}, Method : {method} , Errors: {errors}",
                    nameof(ReferringDoctorUpdatedEventHandler),
                    nameof(HandleEventAsync),
                    updateResult.Errors);

                return;
            }

            Logger.LogDebug("Doctor Updated Successfully, Service : {service}, Method : {method}",
             nameof(ReferringDoctorUpdatedEventHandler),
             nameof(HandleEventAsync));
        }

        protected override Dictionary<string, string> GetScopeInformation(ReferringDoctorUpdatedEto eventData)
        {
            // Add throws if the base dictionary already contains either key.
            var information = base.GetScopeInformation(eventData);
            information.Add("TenantName", eventData.TenantName);
            information.Add("DoctorCode", eventData.Code);

            return information;
        }

    }
}
