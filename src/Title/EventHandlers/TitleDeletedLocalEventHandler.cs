/*
 * Handles a local title-deleted event by passing the deleted title's id to the patient manager's
 * DeletePatientTitleAsync. A failed result becomes a BusinessException, and a successful one is
 * logged. GetScopeInformation adds the tenant and title ids to the base scope entries for this
 * event.
 */
using gardenor.lims.adminpanel.LocalEventArgs.Title;
using gardenor.lims.adminpanel.Patient;
using gardenor.lims.adminpanel.Tag;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.Uow;

namespace gardenor.lims.adminpanel.Title.EventHandlers;

public class TitleDeletedLocalEventHandler : LocalEventHandlerBase<TitleDeletedLocalEventHandler, TitleDeletedLocalEto>
{
    private readonly IPatientManager PatientManager;

    public TitleDeletedLocalEventHandler(IPatientManager patientManager)
    {
        PatientManager = patientManager;
    }

    /// <summary>
    /// The tenant name is not used here. Only the title id from the event reaches the patient
    /// manager.
    /// </summary>
    public override async Task ProcessEventAsync(TitleDeletedLocalEto eventData, string tenantName)
    {
        var PatientResult = await PatientManager.DeletePatientTitleAsync(eventData.TitleId);
        // A failure is raised, so the title's delete rolls back with it.
        if (PatientResult.IsFailed) throw new BusinessException(message: PatientResult.Errors.JoinAsString(","));
        // Reached only when the result did not fail. The service and method names go into the log
        // as structured properties.
        if (PatientResult.IsSuccess)
        {
            Logger.LogInformation("Patient Title Deleted Successfully, Service : {service}, Method : {method}",
                nameof(TitleDeletedLocalEventHandler), nameof(HandleEventAsync));
        }
    }
    
    /// <summary>
    /// Dictionary.Add throws if the base entries already hold either key.
    /// </summary>
    protected override Dictionary<string, string> GetScopeInformation(TitleDeletedLocalEto eventData)
    {
        var scopeInformation = base.GetScopeInformation(eventData);
        scopeInformation.Add("TenantId", eventData.TenantId.ToString());
        scopeInformation.Add("TitleId", eventData.TitleId.ToString());
        return scopeInformation;
    }
}
