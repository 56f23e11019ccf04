/*
 * Carries one HIS location of a branch outward: the branch id, the location's long id, its name
 * and its priority, all set by the constructor.
 */
namespace gardenor.lims.adminpanel.Branch;

public class BranchHISLocationDto
{
    public Guid BranchId { get; set; }

    public long Id { get; set; }

    public string HISLocationName { get; set; }

    public int Priority { get; set; }

    public BranchHISLocationDto(Guid branchId, long id, string hisLocationName, int priority)
    {
        BranchId = branchId;
        Id = id;
        HISLocationName = hisLocationName;
        Priority = priority;
    }
}
