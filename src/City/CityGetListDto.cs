/*
 * Paged, sorted city request scoped to one state, with an optional name filter.
 */
namespace gardenor.lims.adminpanel.City;

public class CityGetListDto : PagedAndSortedResultRequestDto
{
    public Guid StateId { get; set; }

    public string? CityName { get; set; }
}
