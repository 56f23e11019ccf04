/*
 * Read model of an announcement: title, optional description and content, image reference, and
 * active flag.
 */
namespace gardenor.lims.adminpanel.Announcement;

public class AnnouncementDto : EntityDto<Guid>
{
    public string Title { get; set; }

    public string? Description { get; set; }

    public string? Content { get; set; }

    public string? ImagePath { get; set; }

    public bool Active { get; set; }
}
