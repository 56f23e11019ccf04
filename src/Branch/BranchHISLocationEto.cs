/*
 * Event payload for one HIS location of a branch, with its id, branch, name, priority and version.
 */
namespace gardenor.lims.adminpanel.Branch;

public class BranchHISLocationEto
{
    public long BranchHISLocationId { get; set; }

    public Guid BranchId { get; set; }

    public string HISLocationName { get; set; }

    public int Priority { get; set; }

    public int EntityVersion { get; set; }
}
