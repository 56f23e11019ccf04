/*
 * Create input for an announcement. The image can come as a stream in Image as well as the
 * ImagePath string.
 */
namespace gardenor.lims.adminpanel.Announcement;

public class CreateAnnouncementDto
{
    public string Title { get; set; }

    public string? Description { get; set; }

    public string? Content { get; set; }

    public string? ImagePath { get; set; }

    public bool Active { get; set; }

    public IRemoteStreamContent? Image { get; set; }
}
