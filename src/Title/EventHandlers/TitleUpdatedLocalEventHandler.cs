/*
 * Handles a local title-updated event by passing the title's id and new name to the patient
 * manager's UpdatePatientTitleAsync. A failed result becomes a BusinessException, and a successful
 * one is logged. GetScopeInformation adds the tenant and title ids to the base scope entries for
 * this event.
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

public class TitleUpdatedLocalEventHandler : LocalEventHandlerBase<TitleUpdatedLocalEventHandler, TitleUpdatedLocalEto>
{
    private readonly IPatientManager PatientManager;

    public TitleUpdatedLocalEventHandler(IPatientManager patientManager)
    {
        PatientManager = patientManager;
    }

    /// <summary>
    /// The tenant name is not used here. The id and the new name from the event are handed on
    /// unchanged.
    /// </summary>
    public override async Task ProcessEventAsync(TitleUpdatedLocalEto eventData, string tenantName)
    {
        var PatientResult = await PatientManager.UpdatePatientTitleAsync(eventData.TitleId, eventData.TitleName);
        // A failure is raised, so the title's rename rolls back with it.
        if (PatientResult.IsFailed) throw new BusinessException(message: PatientResult.Errors.JoinAsString(","));
        // Reached only when the result did not fail. The service and method names go into the log
        // as structured properties.
        if (PatientResult.IsSuccess)
        {
            Logger.LogInformation("Patient Title Updated Successfully, Service : {service}, Method : {method}",
                nameof(TitleUpdatedLocalEventHandler), nameof(HandleEventAsync));
        }
    }
    
    /// <summary>
    /// Dictionary.Add throws if the base entries already hold either key.
    /// </summary>
    protected override Dictionary<string, string> GetScopeInformation(TitleUpdatedLocalEto eventData)
    {
        var scopeInformation = base.GetScopeInformation(eventData);
        scopeInformation.Add("TenantId", eventData.TenantId.ToString());
        scopeInformation.Add("TitleId", eventData.TitleId.ToString());
        return scopeInformation;
    }
}
