/*
 * Input for adding or changing one HIS location of a branch.
 */
namespace gardenor.lims.adminpanel.Branch;

public class CreateUpdateBranchHISLocationsDto
{
    public Guid BranchId { get; set; }

    public string HISLocationName { get; set; }

    public int Priority { get; set; }
}
