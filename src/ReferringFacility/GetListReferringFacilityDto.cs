/*
 * Paging and sorting input with optional name, address and active filters.
 */
namespace gardenor.lims.adminpanel.ReferringFacility;

public class GetListReferringFacilityDto : PagedAndSortedResultRequestDto
{
    public string? Name { get; set; }

    public string? Address { get; set; }

    public bool? IsActive { get; set; }
}
