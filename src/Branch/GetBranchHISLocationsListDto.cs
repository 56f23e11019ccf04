/*
 * Paged, sorted request for a branch's HIS locations, optionally filtered by name.
 */
namespace gardenor.lims.adminpanel.Branch;

public class GetBranchHISLocationsListDto : PagedAndSortedResultRequestDto
{
    public Guid BranchId { get; set; }

    public string? HISLocationName { get; set; }
}
