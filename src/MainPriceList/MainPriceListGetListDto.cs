/*
 * Paging and sorting request with optional code, name and active-status filters.
 */
namespace gardenor.lims.adminpanel.MainPriceList;

public class MainPriceListGetListDto : PagedAndSortedResultRequestDto
{
    public string? Code { get; set; }

    public string? Name { get; set; }

    public bool? ActiveStatus { get; set; }
}
