/*
 * Paging and sorting request for tags, with an optional name fragment to filter on.
 */
namespace gardenor.lims.adminpanel.Tag;

public class TagGetListDto : PagedAndSortedResultRequestDto
{
    public string? Name { get; set; }
}
