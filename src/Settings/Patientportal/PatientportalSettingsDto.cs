/*
 * Patient portal settings; every value, including the delay and the timeout, is a nullable string,
 * not a number.
 */
namespace gardenor.lims.adminpanel.Settings.Patientportal;

public class PatientportalSettingsDto
{
    public string? DefaultLanguage { get; set; }

    public string? PublishResult { get; set; }

    public string? SessionTimeout { get; set; }

    public string? PublishResultDelay { get; set; }
}
