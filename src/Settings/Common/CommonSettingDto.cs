/*
 * Common settings holding only the nullable GlabUserName.
 */
namespace gardenor.lims.adminpanel.Settings.Common;

public class CommonSettingDto
{
    public string? GlabUserName { get; set; }
}
