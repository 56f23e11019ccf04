/*
 * Paging and sorting input with optional name and user id filters.
 */
namespace gardenor.lims.adminpanel.Phlebotomist;

public class PhlebotomistGetListDto : PagedAndSortedResultRequestDto
{
    public string? Name { get; set; }

    public Guid? UserId { get; set; }
}
