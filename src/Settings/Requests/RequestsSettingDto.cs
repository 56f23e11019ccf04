/*
 * Request settings: a result review URL and a reporting service domain, both nullable strings.
 */
namespace gardenor.lims.adminpanel.Settings.Requests;

public class RequestsSettingDto
{
    public string? ResultReviewUrl { get; set; }

    public string? ReportingServiceDomain { get; set; }
}
