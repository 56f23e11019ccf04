/*
 * Propagates a change to an additional-info type to every additional-info record that uses it. The
 * handler loads the records for the type id in the event. It builds one set of update arguments
 * from the event: new name, validation regex and one obligatoriness flag per kind of owning
 * entity. It then asks the manager to update each record in turn. A success line is logged only
 * when every update succeeded. GetScopeInformation adds the tenant and type ids to the logging
 * scope.
 */
using gardenor.lims.adminpanel.Args.AdditionalInfo;
using gardenor.lims.adminpanel.LocalEventArgs.AdditionalInfoType;

namespace gardenor.lims.adminpanel.AdditionalInfo.EventHandlers;

public class AdditionalInfoTypeUpdatedLocalEventHandler : LocalEventHandlerBase<AdditionalInfoTypeUpdatedLocalEventHandler, AdditionalInfoTypeUpdatedLocalEto>
{
    private readonly IAdditionalInfoManager AdditionalInfoManager;

    private readonly AdditionalInfoType.IAdditionalInfoTypeManager AdditionalInfoTypeManager;
    public AdditionalInfoTypeUpdatedLocalEventHandler(
        IAdditionalInfoManager additionalInfoManager,
        AdditionalInfoType.IAdditionalInfoTypeManager additionalInfoTypeManager)
    {
        AdditionalInfoManager = additionalInfoManager;
        AdditionalInfoTypeManager = additionalInfoTypeManager;
    }

    public override async Task ProcessEventAsync(AdditionalInfoTypeUpdatedLocalEto eventData, string tenantName)
    {
        // Holds one IsSuccess flag per record. All() over an empty list is true, so the success
        // line is still logged when no record uses the type.
        var results = new List<bool>();

        List<AdditionalInfoEntity> additionalInfoEntities =
            (await AdditionalInfoManager.GetListByAdditionalInfoTypeIdAsync(eventData.Id)).Value.ToList();

        // The same args instance is passed to every record's update.
        var args = new UpdateAdditionalInfoArgs
        {
            AdditionalInfoTypeName = eventData.Name,
            ValidationRegex = eventData.ValidationRegex,
            UserObligatoriness = eventData.UserObligatoriness,
            PatientObligatoriness = eventData.PatientObligatoriness,
            DoctorObligatoriness = eventData.DoctorObligatoriness,
            PhlebotomistObligatoriness = eventData.PhlebotomistObligatoriness,
            BranchObligatoriness = eventData.BranchObligatoriness,
            RegistrationObligatoriness = eventData.RegistrationObligatoriness,
            InsuranceProviderObligatoriness = eventData.InsuranceProviderObligatoriness
        };

        // Updates run one at a time, each awaited before the next. A failed update is only
        // recorded and does not stop the remaining ones.
        foreach (var additionalInfoEntity in additionalInfoEntities)
        {
            results.Add((await AdditionalInfoManager.UpdateAsync(additionalInfoEntity, args)).IsSuccess);
        }

        // If any update fails, nothing is logged here.
        if (results.All(x => x))
            Logger.LogInformation("Additional Info Updated Successfully, Service : {service}, Method : {method}",
                nameof(AdditionalInfoTypeUpdatedLocalEventHandler), nameof(HandleEventAsync));
    }

    protected override Dictionary<string, string> GetScopeInformation(
        AdditionalInfoTypeUpdatedLocalEto eventData)
    {
        // Dictionary.Add throws if a key already exists, so the base scope must not already
        // contain these two keys.
        var dictionary = base.GetScopeInformation(eventData);
        dictionary.Add(nameof(eventData.TenantId), eventData.TenantId.ToString());
        dictionary.Add("AdditionalInfoTypeId", eventData.Id.ToString());
        return dictionary;
    }
}
