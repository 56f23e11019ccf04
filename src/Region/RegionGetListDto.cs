/*
 * Paged, sorted region list request for one city, optionally narrowed by region name.
 */
namespace gardenor.lims.adminpanel.Region;

public class RegionGetListDto : PagedAndSortedResultRequestDto
{
    public Guid CityId { get; set; }

    public string? RegionName { get; set; }
}
