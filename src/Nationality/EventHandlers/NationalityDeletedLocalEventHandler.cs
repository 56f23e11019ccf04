/*
 * Handles a nationality deletion event by asking the patient manager to clear that nationality
 * from patients. It logs only when the result succeeds, and adds the tenant and nationality ids to
 * the logging scope.
 */
using gardenor.lims.adminpanel.LocalEventArgs.Nationality;
using gardenor.lims.adminpanel.Patient;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace gardenor.lims.adminpanel.Nationality.EventHandlers
{
    public class NationalityDeletedLocalEventHandler : LocalEventHandlerBase<NationalityDeletedLocalEventHandler, NationalityDeletedLocalEto>
    {
        private readonly IPatientManager PatientManager;

        public NationalityDeletedLocalEventHandler(IPatientManager patientManager)
        {
            this.PatientManager = patientManager;
        }
        public override async Task ProcessEventAsync(NationalityDeletedLocalEto eventData, string tenantName)
        {
            // Only the nationality id is passed. A failed result is neither logged nor thrown
            // here, so the handler completes quietly.
            var PatientResult = await PatientManager.DeletePatientNationalityAsync(eventData.NationalityId);

            if (PatientResult.IsSuccess)
            {
                Logger.LogInformation("Patient Nationalityy Deleted Successfully, Service : {service}, Method : {method}", nameof(NationalityDeletedLocalEventHandler), nameof(HandleEventAsync));
            }
        }

        protected override Dictionary<string, string> GetScopeInformation(NationalityDeletedLocalEto eventData)
        {
            var scopeInformation = base.GetScopeInformation(eventData);
            // Dictionary.Add throws if the base scope already holds one of these keys, so these
            // names must differ from any the base adds.
            scopeInformation.Add("TenantId", eventData.TenantId.ToString());
            scopeInformation.Add("NationalityId", eventData.NationalityId.ToString());
            return scopeInformation;
        }
    }
}
