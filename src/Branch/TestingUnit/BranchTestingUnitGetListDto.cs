/*
 * Paged, sorted request for a branch's testing units, optionally filtered by name.
 */
namespace gardenor.lims.adminpanel.Branch.TestingUnit;

public class BranchTestingUnitGetListDto : PagedAndSortedResultRequestDto
{
    public Guid BranchId { get; set; }

    public string? Name { get; set; }
}
