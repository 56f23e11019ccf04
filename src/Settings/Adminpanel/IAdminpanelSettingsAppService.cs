/*
 * Reads admin panel settings one at a time or together. Updates them from an uploaded image, a
 * reset-image flag, a comma-separated role list and a mobile number pattern.
 */
namespace gardenor.lims.adminpanel.Settings.Adminpanel;

public interface IAdminpanelSettingsAppService : IApplicationService
{
    Task<string> GetLoginImagePathAsync();

    Task<string> GetAllowedRolesToEditUserSignatureAsync();

    Task<AdminpanelSettingsDto> GetAdminPanelSettingsAsync();

    Task UpdateAdminPanelSettingsAsync(IRemoteStreamContent image, bool resetImage, string rolesCommaSeparated, string mobileNumberRegex);
}
