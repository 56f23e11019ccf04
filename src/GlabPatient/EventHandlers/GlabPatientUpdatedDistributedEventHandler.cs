/*
 * Applies a patient record sent from the external lab system to the local patient data. The
 * patient code is parsed as an integer and used to look up an existing patient mapping. If the
 * lookup succeeds, the mapped patient is updated; otherwise a new patient is created with that
 * same number as PatientId. An optional title code is resolved to a local title id first. Logging
 * scope entries for tenant name and patient code are added to those of the base handler.
 */
#region Using

using System.Collections.Generic;
using System.Threading.Tasks;
using gardenor.lims.adminpanel.Enums;
using gardenor.lims.adminpanel.Patient;
using gardenor.lims.adminpanel.Title;
using GARDENOR.LIS.AntiCorruption.DTOs.PatientMapping;
using GARDENOR.LIS.AntiCorruption.Services;
using gardenor.lims.EtoEventArgs;
using Microsoft.Extensions.Logging;
using Volo.Abp.EventBus.Distributed;
using Volo.Abp.Uow;

#endregion

namespace gardenor.lims.adminpanel.GlabPatient.EventHandlers;

public class GlabPatientUpdatedDistributedEventHandler : DistributedEventHandlerBase<GlabPatientUpdatedDistributedEventHandler,GlabPatientUpdatedEto>
{
    #region Constructor

    private readonly IPatientAppService PatientAppService;
    private readonly ITitleManager TitleManager;

    public GlabPatientUpdatedDistributedEventHandler(IPatientAppService patientAppService, ITitleManager titleManager)
    {
        PatientAppService = patientAppService;
        TitleManager = titleManager;
    }

    #endregion

    #region method
    [UnitOfWork]
    public override async Task ProcessEventAsync(GlabPatientUpdatedEto eventData)
    {
        // Resolved lazily from the base class's service provider on each call rather than injected
        // through the constructor.
        IPatientMappingAppService patientMappingAppService = LazyServiceProvider.LazyGetRequiredService<IPatientMappingAppService>();
        // int.Parse throws FormatException if Code is not an integer and OverflowException if it
        // exceeds the int range, so the event fails before anything is written.
        Result<PatientMappingDto> patientResult=await patientMappingAppService.GetByLisPatientIdAsync(int.Parse(eventData.Code));
        // With no TitleId the result stays null, and the later titleResult?.Value?.Id gives a null
        // TitleId instead of throwing.
        FluentResults.Result<Title.TitleEntity> titleResult = eventData.TitleId is not null ? 
            await TitleManager.GetByCodeAsync(eventData.TitleId.ToString()) : null;
        // Any failed mapping lookup leads to creation; both payloads set IsActive to true, cast
        // Gender straight to GenderEnum and put a fixed default phone number in place of a null
        // MobileNumber.
        if (patientResult.IsSuccess)
            await PatientAppService.UpdatePatientAsync(patientResult.Value.Id,new UpdatePatientDto()
            {
                Code=eventData.Code,
                GivenName = eventData.FirstName,
                MiddleName = eventData.MiddleName,
                LastName = eventData.LastName,
                DateOfBirth=eventData.DateOfBirth,
                Gender = (GenderEnum)eventData.Gender,
                IsActive = true,
                PhoneNumber = eventData.MobileNumber ?? "01000000000",
                Password = eventData.Password,
                TitleId = titleResult?.Value?.Id
            });
        else
            await PatientAppService.CreatePatientAsync(new CreatePatientDto()
            {
                Code=eventData.Code,
                UserName = eventData.UserName,
                GivenName = eventData.FirstName,
                MiddleName = eventData.MiddleName,
                LastName = eventData.LastName,
                DateOfBirth=eventData.DateOfBirth,
                Gender = (GenderEnum)eventData.Gender,
                IsActive = true,
                PhoneNumber = eventData.MobileNumber ?? "01000000000",
                Password = eventData.Password,
                TitleId = titleResult?.Value?.Id,
                PatientId =int.Parse( eventData.Code)
            });
        Logger.LogDebug("Patient Updated Successfully, Service : {service}, Method : {method}",nameof(GlabPatientUpdatedDistributedEventHandler),nameof(HandleEventAsync));
    }

    /// <summary>
    /// Dictionary.Add throws ArgumentException if the base dictionary already holds "TenantName" or
    /// "PatientCode".
    /// </summary>
    protected override Dictionary<string, string> GetScopeInformation(GlabPatientUpdatedEto eventData)
    {
        Dictionary<string, string> scopeInformation = base.GetScopeInformation(eventData);
        scopeInformation.Add("TenantName",eventData.TenantName);
        scopeInformation.Add("PatientCode",eventData.Code);
        return scopeInformation;
    }

    #endregion
}
