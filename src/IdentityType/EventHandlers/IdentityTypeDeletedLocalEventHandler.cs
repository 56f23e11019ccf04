/*
 * Handles the local event for a deleted identity type by having the patient manager remove that
 * identity type from patients. A failed result raises a BusinessException, and success is logged.
 * GetScopeInformation adds the tenant and identity type ids to the base handler's logging scope.
 */
using gardenor.lims.adminpanel.LocalEventArgs.IdentityType;
using gardenor.lims.adminpanel.Patient;
using Volo.Abp;
using Volo.Abp.Identity;
using Volo.Abp.Uow;

namespace gardenor.lims.adminpanel.IdentityType.EventHandlers;

public class IdentityTypeDeletedLocalEventHandler : LocalEventHandlerBase<IdentityTypeDeletedLocalEventHandler, IdentityTypeDeletedLocalEto>
{
    private readonly IPatientManager PatientManager;

    public IdentityTypeDeletedLocalEventHandler(IPatientManager patientManager)
    {
        PatientManager = patientManager;
    }


    public override async Task ProcessEventAsync(IdentityTypeDeletedLocalEto eventData, string tenantName)
    {
        // A failure is raised, so the identity type's delete rolls back with it.
        var PatientResult = await PatientManager.DeletePatientIdentityTypeAsync(eventData.IdentityTypeId);
        // Error messages are joined with commas, so errors 'A' and 'B' give 'A,B'.
        if (PatientResult.IsFailed) throw new BusinessException(message: PatientResult.Errors.JoinAsString(","));

        if (PatientResult.IsSuccess)
            Logger.LogInformation("Patient Identity Type Deleted Successfully, Service : {service}, Method : {method}",
                nameof(IdentityTypeDeletedLocalEventHandler), nameof(HandleEventAsync));
    }

    protected override Dictionary<string, string> GetScopeInformation(IdentityTypeDeletedLocalEto eventData)
    {
        // Dictionary Add throws on an existing key, so the base scope must not already hold
        // TenantId or IdentityTypeId.
        var metadata = base.GetScopeInformation(eventData);

        metadata.Add("TenantId", eventData.TenantId.ToString());
        metadata.Add("IdentityTypeId", eventData.IdentityTypeId.ToString());

        return metadata;
    }
}
