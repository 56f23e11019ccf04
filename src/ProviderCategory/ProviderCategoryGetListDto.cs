/*
 * Paging and sorting input with an optional name filter.
 */
namespace gardenor.lims.adminpanel.ProviderCategory;

public class ProviderCategoryGetListDto : PagedAndSortedResultRequestDto
{
    public string? Name { get; set; }
}
