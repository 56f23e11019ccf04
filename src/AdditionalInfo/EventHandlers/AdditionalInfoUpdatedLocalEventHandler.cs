using gardenor.lims.adminpanel.Args.AdditionalInfo;
using gardenor.lims.adminpanel.Branch;
using gardenor.lims.adminpanel.Doctor;
using gardenor.lims.adminpanel.GlabUser;
using gardenor.lims.adminpanel.InsuranceProvider;
using gardenor.lims.adminpanel.LocalEventArgs.AdditionalInfo;
using gardenor.lims.adminpanel.Patient;

namespace gardenor.lims.adminpanel.AdditionalInfo.EventHandlers;

public class AdditionalInfoUpdatedLocalEventHandler : LocalEventHandlerBase<AdditionalInfoUpdatedLocalEventHandler,
    AdditionalInfoUpdatedLocalEto>
{
    /// <summary>
    /// One manager per kind of owning entity. Only the one matching the event's code is called for
    /// a given event.
    /// </summary>
    private readonly IBranchManager BranchManager;

    private readonly IDoctorManager DoctorManager;

    private readonly IPatientManager PatientManager;

    private readonly IGlabUserManager GlabUserManager;

    private readonly IInsuranceProviderManager InsuranceProviderManager;

    public AdditionalInfoUpdatedLocalEventHandler(IBranchManager branchManager, IGlabUserManager glabUserManager,
        IPatientManager patientManager, IDoctorManager doctorManager,IInsuranceProviderManager insuranceProviderManager)
    {
        BranchManager = branchManager;
        DoctorManager = doctorManager;
        PatientManager = patientManager;
        GlabUserManager = glabUserManager;
        InsuranceProviderManager = insuranceProviderManager;
    }

    public override async Task ProcessEventAsync(AdditionalInfoUpdatedLocalEto eventData, string tenantName)
    {
        // Built once before dispatch, whatever the entity type.
        var args = new UpdateAdditionalInfoValueObjectArgs()
        {
            AdditionalInfoTypeId = eventData.AdditionalInfoTypeId,
            AdditionalInfoTypeName = eventData.Name,
            ValidationRegex = eventData.ValidationRegex,
            Obligatoriness = eventData.Obligatoriness
        };
        // Codes are compared with exact, case-sensitive string equality. The checks are separate
        // ifs, but the codes differ, so at most one branch runs. An unknown or null code updates
        // nothing and logs nothing.
        if (eventData.EntityType == "B")
        {
            // A failed result is ignored: there is no log line and no exception.
            var result = await BranchManager.UpdateAdditionalInfoAsync(eventData.EntityId, args);
            if (result.IsSuccess)
                Logger.LogInformation("Branch Additional Info Updated Successfully, Service : {service}, Method : {method}",
                    nameof(AdditionalInfoUpdatedLocalEventHandler), nameof(HandleEventAsync));
        }
        // A "U" code routes to the Glab user manager.
        if (eventData.EntityType == "U")
        {
            var result = await GlabUserManager.UpdateAdditionalInfoAsync(eventData.EntityId, args);
            if (result.IsSuccess)
                Logger.LogInformation("Glab User Additional Info Updated Successfully, Service : {service}, Method : {method}",
                    nameof(AdditionalInfoUpdatedLocalEventHandler), nameof(HandleEventAsync));
        }
        if (eventData.EntityType == "P")
        {
            var result = await PatientManager.UpdateAdditionalInfoAsync(eventData.EntityId, args);
            if (result.IsSuccess)
                Logger.LogInformation("Patient Additional Info Updated Successfully, Service : {service}, Method : {method}",
                    nameof(AdditionalInfoUpdatedLocalEventHandler), nameof(HandleEventAsync));
        }
        if (eventData.EntityType == "D")
        {
            var result = await DoctorManager.UpdateAdditionalInfoAsync(eventData.EntityId,args);
            if (result.IsSuccess)
                Logger.LogInformation("Doctor Additional Info Updated Successfully, Service : {service}, Method : {method}",
                    nameof(AdditionalInfoUpdatedLocalEventHandler), nameof(HandleEventAsync));
        }
        // An "I" code routes to the insurance provider manager.
        if (eventData.EntityType == "I")
        {
            var result = await InsuranceProviderManager.UpdateAdditionalInfoAsync(eventData.EntityId, args);
            if (result.IsSuccess)
                Logger.LogInformation("Insurance Provider Additional Info Updated Successfully, Service : {service}, Method : {method}",
                    nameof(AdditionalInfoUpdatedLocalEventHandler), nameof(HandleEventAsync));
        }
    }
    protected override Dictionary<string, string> GetScopeInformation(
        AdditionalInfoUpdatedLocalEto eventData)
    {
        // Adds the tenant id and the owning entity's id. Because Add is used, the base scope must
        // not already contain these keys.
        var dictionary = base.GetScopeInformation(eventData);
        dictionary.Add(nameof(eventData.TenantId), eventData.TenantId.ToString());
        dictionary.Add(nameof(eventData.EntityId), eventData.EntityId.ToString());
        return dictionary;
    }
}
