/*
 * Manages the patient portal's per-tenant settings: four general values and a banner ad image.
 * Settings go through ABP's setting manager as strings. A banner upload goes first to the file
 * service, which stores the file and creates its record, and the record's id becomes a download
 * URL through the base class's GetImageUrl.
 */
using gardenor.lims.adminpanel;
using gardenor.lims.adminpanel.Settings.Patientportal;
using gardenor.lims.booking.Settings.Booking;
using gardenor.lims.filemanagement.Files;
using Microsoft.AspNetCore.Authorization;
using System.Threading.Tasks;
using Volo.Abp.Content;
using Volo.Abp.SettingManagement;

namespace gardenor.lims.patientportal.Settings;

[Authorize("Adminpanel.PatientportalSettings")]
public class PatientportalSettingsAppService : adminpanelAppService, IPatientportalSettingsAppService
{
    private readonly ISettingManager SettingManager;
    private readonly IFilesAppService FilesAppService;

    public PatientportalSettingsAppService(ISettingManager settingManager, IFilesAppService filesAppService)
    {
        SettingManager = settingManager;
        FilesAppService = filesAppService;
    }

    /// <summary>
    /// Values come back as stored strings, or null for keys the tenant never set.
    /// </summary>
    public async Task<PatientportalSettingsDto> GetAsync()
    {
        return new PatientportalSettingsDto
        {
            DefaultLanguage = await SettingManager.GetOrNullForCurrentTenantAsync("patientportal.DefaultLanguage"),
            PublishResult = await SettingManager.GetOrNullForCurrentTenantAsync("patientportal.PublishResult"),
            SessionTimeout = await SettingManager.GetOrNullForCurrentTenantAsync("patientportal.SessionTimeout"),
            PublishResultDelay = await SettingManager.GetOrNullForCurrentTenantAsync("patientportal.PublishResultDelay"),
        };
    }

    /// <summary>
    /// Each key is overwritten with the input value, null included.
    /// </summary>
    public async Task UpdateAsync(PatientportalSettingsDto input)
    {
        await SettingManager.SetForCurrentTenantAsync("patientportal.DefaultLanguage", input.DefaultLanguage);
        await SettingManager.SetForCurrentTenantAsync("patientportal.PublishResultDelay", input.PublishResultDelay);
        await SettingManager.SetForCurrentTenantAsync("patientportal.SessionTimeout", input.SessionTimeout);
        await SettingManager.SetForCurrentTenantAsync("patientportal.PublishResult", input.PublishResult);
    }

    public async Task<BannerAdSettingsDto> GetBannerAdAsync()
    {
        return new BannerAdSettingsDto()
        {
            ImagePath = await SettingManager.GetOrNullForCurrentTenantAsync("patientportal.BannerAdImagePath")
        };
    }

    /// <summary>
    /// Callers need this permission as well as the class-level one.
    /// </summary>
    [Authorize("Adminpanel.UpdateBannerAd")]
    public async Task AddBannerAdAsync(IRemoteStreamContent image)
    {
        var imagePath = string.Empty;
        // A null or zero-length image stores an empty path, which clears the banner.
        if (image is not null && image.ContentLength != 0)
        {
            // Upload stores the content and CreateAsync then records it; the record id, not the
            // stored file name, goes into the URL.
            var fileUploadDto = await FilesAppService.Upload(image);
            var addedImage = await FilesAppService.CreateAsync(new CreateUpdateFilesDto
            {
                FilePath = fileUploadDto.FileName,
                OriginalName = fileUploadDto.OriginalName,
                ContentType = fileUploadDto.ContentType
            });
            imagePath = GetImageUrl(addedImage.Id.ToString());
        }

        // The value is stored as a full URL for the current tenant, so GetBannerAdAsync returns it
        // ready to use.
        await SettingManager.SetForCurrentTenantAsync("patientportal.BannerAdImagePath", imagePath);
    }
}
