/*
 * Holds the URL of the file download API, an empty string by default.
 */
namespace gardenor.lims.adminpanel.Options;

public class FilemanagementApiOptions
{
    public string DownloadFileApiUrl { get; set; } = string.Empty;
}
