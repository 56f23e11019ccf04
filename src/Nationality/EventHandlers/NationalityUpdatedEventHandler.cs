/*
 * Works like the deletion handler but for renames: it passes the nationality id and new name to
 * the patient manager so patient records pick up the updated name. It logs on success and extends
 * the logging scope with the tenant and nationality ids.
 */
using gardenor.lims.adminpanel.LocalEventArgs.Nationality;
using gardenor.lims.adminpanel.Patient;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace gardenor.lims.adminpanel.Nationality.EventHandlers
{
    public class NationalityUpdatedEventHandler : LocalEventHandlerBase<NationalityUpdatedEventHandler, NationalityUpdatedLocalEto>
    {
        private readonly IPatientManager PatientManager;

        public NationalityUpdatedEventHandler(IPatientManager patientManager)
        {
            this.PatientManager = patientManager;
        }
        public override async Task ProcessEventAsync(NationalityUpdatedLocalEto eventData, string tenantName)
        {
            // Both the id and the name come from the event. When the result fails, nothing is
            // logged and no exception is raised from this method.
            var PatientResult = await PatientManager.UpdatePatientNationalityAsync(eventData.NationalityId, eventData.NationalityName);

            if (PatientResult.IsSuccess)
            {
                Logger.LogInformation("Patient Nationality Updated Successfully, Service : {service}, Method : {method}", nameof(NationalityUpdatedEventHandler), nameof(HandleEventAsync));
            }
        }

        protected override Dictionary<string, string> GetScopeInformation(NationalityUpdatedLocalEto eventData)
        {
            var scopeInformation = base.GetScopeInformation(eventData);
            // Add throws on any key the base scope already contains.
            scopeInformation.Add("TenantId", eventData.TenantId.ToString());
            scopeInformation.Add("NationalityId", eventData.NationalityId.ToString());
            return scopeInformation;
        }
    }
}
