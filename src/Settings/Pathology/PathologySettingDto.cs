/*
 * Pathology settings: a report preview URL and a preview template, both nullable strings.
 */
namespace gardenor.lims.adminpanel.Settings.Pathology;

public class PathologySettingDto
{
    public string? PreviewReportUrl { get; set; }

    public string? PreviewReportTemplate { get; set; }
}
