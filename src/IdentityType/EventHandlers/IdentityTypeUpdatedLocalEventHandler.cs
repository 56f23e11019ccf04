/*
 * Handles the local event for an updated identity type by passing its id and new name to the
 * patient manager's update. A failed result becomes a BusinessException whose message is the
 * errors joined by commas, and success is logged. GetScopeInformation adds the tenant and identity
 * type ids to the base logging scope.
 */
using gardenor.lims.adminpanel.LocalEventArgs.IdentityType;
using gardenor.lims.adminpanel.Patient;
using Volo.Abp;
using Volo.Abp.Identity;
using Volo.Abp.Uow;

namespace gardenor.lims.adminpanel.IdentityType.EventHandlers;

public class IdentityTypeUpdatedLocalEventHandler : LocalEventHandlerBase<IdentityTypeUpdatedLocalEventHandler, IdentityTypeUpdatedLocalEto>
{
    private readonly IPatientManager PatientManager;

    public IdentityTypeUpdatedLocalEventHandler(IPatientManager patientManager)
    {
        PatientManager = patientManager;
    }


    public override async Task ProcessEventAsync(IdentityTypeUpdatedLocalEto eventData, string tenantName)
    {
        var PatientResult = await PatientManager.UpdatePatientIdentityTypeAsync(eventData.IdentityTypeId,eventData.IdentityTypeName);

        // A failure is raised, so a rename that did not reach patients rolls back with it.
        if (PatientResult.IsFailed) throw new BusinessException(message: PatientResult.Errors.JoinAsString(","));
        if (PatientResult.IsSuccess)
            Logger.LogInformation("Patient Identity Type Updated Successfully, Service : {service}, Method : {method}",
                nameof(IdentityTypeUpdatedLocalEventHandler), nameof(HandleEventAsync));
    }

    protected override Dictionary<string, string> GetScopeInformation(IdentityTypeUpdatedLocalEto eventData)
    {
        var metadata = base.GetScopeInformation(eventData);

        // Add throws on a duplicate key, so these keys must not already be in the base scope. Both
        // ids are written in their ToString form.
        metadata.Add("TenantId", eventData.TenantId.ToString());
        metadata.Add("IdentityTypeId", eventData.IdentityTypeId.ToString());
        
        return metadata;
    }
}
