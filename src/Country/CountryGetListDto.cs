/*
 * Paged, sorted country request with an optional name filter.
 */
namespace gardenor.lims.adminpanel.Country;

public class CountryGetListDto : PagedAndSortedResultRequestDto
{
    public string? CountryName { get; set; }
}
