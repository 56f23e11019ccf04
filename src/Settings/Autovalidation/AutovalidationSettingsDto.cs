/*
 * Autovalidation settings; the Enabled switch is held as a nullable string, not a bool.
 */
namespace gardenor.lims.adminpanel.Settings.Autovalidation;

public class AutovalidationSettingsDto
{
    public string? Enabled { get; set; }
}
