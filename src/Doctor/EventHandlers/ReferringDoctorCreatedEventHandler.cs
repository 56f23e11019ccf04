/*
 * Handles a distributed referring-doctor-created event by turning its payload into a create
 * request for the doctor app service. The outcome is only logged, and the tenant name and doctor
 * code are added to the event's scope information.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Volo.Abp.Uow;
using gardenor.lims.adminpanel.EventArgs.Doctor;

namespace gardenor.lims.adminpanel.Doctor.EventHandlers
{
    public class ReferringDoctorCreatedEventHandler : DistributedEventHandlerBase<ReferringDoctorCreatedEventHandler, ReferringDoctorCreatedEto>
    {
        private IDoctorAppService _doctorAppService;
        public ReferringDoctorCreatedEventHandler(IDoctorAppService doctorAppService)
        {
            _doctorAppService = doctorAppService;
        }

        /// <summary>
        /// Runs the handler inside an ABP unit of work, so the create call below executes within
        /// it.
        /// </summary>
        [UnitOfWork]
        public async override Task ProcessEventAsync(ReferringDoctorCreatedEto eventData)
        {
            // New doctors always start active with no financial disclosure. The license number is
            // a fixed literal, and a null Mobile falls back to a fixed phone literal.
            CreateDoctorDto createDoctor = new()
            {
                Name = eventData.Name,
                Code = eventData.Code,
                Password = eventData.Password,
                IsActive = true,
                Note = eventData.Note,
                MedicalLicenseNumber = "Glab11111",
                PhoneNumber = eventData.Mobile ?? "01211111111",
                FinancialDisclosureType = Enums.FinancialDisclosureTypeEnum.NotDisclosure
            };

            var createResult = await _doctorAppService.CreateDoctorAsync(createDoctor);

            // A failed create is logged as critical and the method returns without throwing, so
            // from the caller's side the event still completes normally.
            if (createResult.IsFailed)
            {
                Logger.LogCritical("Doctor Create Failed, Service : {service}, Method : {method} , Errors: {errors}",
                    nameof(ReferringDoctorCreatedEventHandler),
                    nameof(HandleEventAsync),
                    createResult.Errors);

                return;
            }

            Logger.LogDebug("Doctor Created Successfully, Service : {service}, Method : {method}",
             nameof(ReferringDoctorCreatedEventHandler),
             nameof(HandleEventAsync));
        }
        
        protected override Dictionary<string, string> GetScopeInformation(ReferringDoctorCreatedEto eventData)
        {
            // Extends the base scope dictionary. Add throws ArgumentException if the base already
            // holds TenantName or DoctorCode.
            var information = base.GetScopeInformation(eventData);
            information.Add("TenantName", eventData.TenantName);
            information.Add("DoctorCode", eventData.Code);
          
            return information;
        }
    }
}
