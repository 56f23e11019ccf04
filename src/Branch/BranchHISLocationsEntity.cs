using Volo.Abp.Auditing;
using Volo.Abp.Domain.Entities;

namespace gardenor.lims.adminpanel.Branch;

/// <summary>
/// A location of a branch in the hospital information system; a lower priority comes first.
/// </summary>
public class BranchHISLocationsEntity : Entity<long>, IHasEntityVersion
{
    public Guid BranchId { get; private set; }

    public string HISLocationName { get; private set; }

    public int Priority { get; private set; }

    public int EntityVersion { get; private set; }

    private BranchHISLocationsEntity()
    {
    }

    public BranchHISLocationsEntity(Guid branchId, string hisLocationName, int priority)
    {
        BranchId = branchId;
        Update(hisLocationName, priority);
    }

    public void Update(string hisLocationName, int priority)
    {
        HISLocationName = hisLocationName;
        Priority = priority;
    }
}
