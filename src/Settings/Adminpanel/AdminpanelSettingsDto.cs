/*
 * Admin panel settings: the login image path, the roles allowed to edit user signatures, and a
 * mobile number pattern, all nullable strings.
 */
namespace gardenor.lims.adminpanel.Settings.Adminpanel;

public class AdminpanelSettingsDto
{
    public string? LoginImagePath { get; set; }

    public string? AllowedRolesToEditUserSignature { get; set; }

    public string? MobileNumberRegex { get; set; }
}
