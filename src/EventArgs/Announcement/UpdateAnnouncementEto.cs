namespace gardenor.lims.adminpanel.EventArgs.Announcement;

/// <summary>
/// Sent to the other services when an announcement is updated; ImagePath is the image's download
/// URL.
/// </summary>
public class UpdateAnnouncementEto
{
    public Guid Id { get; set; }

    public Guid? Tenant { get; set; }

    public string Title { get; set; }

    public string? Description { get; set; }

    public string? Content { get; set; }

    public string? ImagePath { get; set; }

    public bool Active { get; set; }
}
