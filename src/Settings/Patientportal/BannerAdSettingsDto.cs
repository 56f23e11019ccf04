/*
 * Patient portal banner ad setting: the nullable path of its image.
 */
namespace gardenor.lims.adminpanel.Settings.Patientportal;

public class BannerAdSettingsDto
{
    public string? ImagePath { get; set; }
}
