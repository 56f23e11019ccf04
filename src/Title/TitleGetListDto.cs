/*
 * Paging and sorting request for titles, with an optional name filter.
 */
namespace gardenor.lims.adminpanel.Title;

public class TitleGetListDto : PagedAndSortedResultRequestDto
{
    public string? Name { get; set; }
}
