/*
 * Paged announcement list request, optionally narrowed by active flag and ids.
 */
namespace gardenor.lims.adminpanel.Announcement;

public class AnnouncementGetListDto : PagedAndSortedResultRequestDto
{
    public bool? Active { get; set; }

    public List<Guid>? AnnouncementIds { get; set; }
}
