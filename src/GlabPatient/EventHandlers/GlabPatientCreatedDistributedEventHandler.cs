/*
 * Handles a distributed patient-created event by inserting a local patient unless one already
 * exists for the same numeric code. The event's Code is parsed to an int and looked up through the
 * patient mapping service, and a successful lookup ends the handler. Otherwise an optional title
 * is resolved by code and the event fields are mapped into a create request. GetScopeInformation
 * adds the tenant and patient code to the logging scope that the base handler builds.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using gardenor.lims.adminpanel.Enums;
using gardenor.lims.adminpanel.Patient;
using gardenor.lims.adminpanel.Title;
using GARDENOR.LIS.AntiCorruption.Services;
using Microsoft.Extensions.Logging;
using Volo.Abp.Uow;

namespace gardenor.lims.adminpanel.GlabPatient.EventHandlers;

public class GlabPatientCreatedDistributedEventHandler : DistributedEventHandlerBase<
 GlabPatientCreatedDistributedEventHandler, GlabPatientCreatedEto>
{
    private readonly IPatientAppService PatientAppService;
    private readonly ITitleManager TitleManager;

    public GlabPatientCreatedDistributedEventHandler(IPatientAppService patientAppService, ITitleManager titleManager)
    {
        PatientAppService = patientAppService;
        TitleManager = titleManager;
    }

    /// <summary>
    /// The lookup and the create run inside one ABP unit of work, so they share a single
    /// transaction scope.
    /// </summary>
    [UnitOfWork]
    public override async Task ProcessEventAsync(GlabPatientCreatedEto eventData)
    {
        var patientMappingService = LazyServiceProvider.LazyGetRequiredService<IPatientMappingAppService>();
        // int.Parse throws when Code is not a plain integer, so such an event fails before any
        // lookup. For example, Code "1042" is looked up as 1042 and later stored as PatientId
        // 1042.
        var patient = await patientMappingService.GetByLisPatientIdAsync(int.Parse(eventData.Code));

        if (patient.IsSuccess)
        {
            Logger.LogDebug("Patient With Code: {code} Exists, Service : {service}, Method : {method}", eventData.Code,
             nameof(GlabPatientCreatedDistributedEventHandler), nameof(HandleEventAsync));
            return;
        }

        // The title code is the integer TitleId turned into a string, so TitleId 3 becomes "3". A
        // null TitleId skips the lookup and leaves TitleId null on the new patient.
        var title = eventData.TitleId != null ? await TitleManager.GetByCodeAsync(eventData.TitleId.Value.ToString()) : null;

        // The patient is always created active. Gender is a direct cast of the event's value, and
        // a missing mobile number is replaced by a fixed default number.
        await PatientAppService.CreatePatientAsync(new CreatePatientDto
        {
            Code = eventData.Code,
            TitleName = eventData.TitleName,
            GivenName = eventData.FirstName,
            MiddleName = eventData.MiddleName,
            LastName = eventData.LastName,
            DateOfBirth = eventData.DateOfBirth,
            Gender = (GenderEnum)eventData.Gender,
            IsActive = true,
            PhoneNumber = eventData.MobileNumber ?? "01000000000",
            Password = eventData.Password,
            TitleId = title?.Value?.Id,
            PatientId = int.Parse(eventData.Code),
        });

        Logger.LogDebug("Patient Added Successfully, Service : {service}, Method : {method}", nameof(GlabPatientCreatedDistributedEventHandler), nameof(HandleEventAsync));
    }

    protected override Dictionary<string, string> GetScopeInformation(GlabPatientCreatedEto eventData)
    {
        var result = base.GetScopeInformation(eventData);
        // Dictionary.Add throws if the base result already holds either key.
        result.Add("TenantName", eventData.TenantName);
        result.Add("PatientCode", eventData.Code);

        return result;
    }
}
