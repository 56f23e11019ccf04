/*
 * Paging and sorting request for the log of the list given by MainPriceListId.
 */
namespace gardenor.lims.adminpanel.MainPriceList;

public class MainPriceListLogGetListDto : PagedAndSortedResultRequestDto
{
    public Guid MainPriceListId { get; set; }
}
