/*
 * Update input: every create field plus the announcement's id.
 */
namespace gardenor.lims.adminpanel.Announcement;

public class UpdateAnnouncementDto : CreateAnnouncementDto
{
    public Guid Id { get; set; }
}
