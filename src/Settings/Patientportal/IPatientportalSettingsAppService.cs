/*
 * Reads and replaces patient portal settings as one DTO, and reads the banner ad or adds one from
 * an uploaded image stream.
 */
namespace gardenor.lims.adminpanel.Settings.Patientportal;

public interface IPatientportalSettingsAppService : IApplicationService
{
    Task<PatientportalSettingsDto> GetAsync();

    Task UpdateAsync(PatientportalSettingsDto input);

    Task<BannerAdSettingsDto> GetBannerAdAsync();

    Task AddBannerAdAsync(IRemoteStreamContent image);
}
