/*
 * Belongs to a branch through BranchId. Update replaces the name and rebuilds the user list from a
 * map of user id to user name, and a null map gives no users.
 */
using Volo.Abp.Domain.Entities;

namespace gardenor.lims.adminpanel.Branch;

/// <summary>
/// A testing unit of a branch and the users who work in it.
/// </summary>
public class BranchTestingUnitEntity : Entity<long>
{
    public Guid BranchId { get; private set; }

    public string Name { get; private set; }

    public List<BranchTestingUnitUserValueObject> TestingUnitUsers { get; private set; } = new();

    private BranchTestingUnitEntity()
    {
    }

    public BranchTestingUnitEntity(Guid branchId, string name, Dictionary<Guid, string>? users)
    {
        BranchId = branchId;
        Update(name, users);
    }

    public void Update(string name, Dictionary<Guid, string>? users)
    {
        Name = name;
        // Each user entry copies the unit's current Id, so entries built before the first save
        // hold the default id.
        TestingUnitUsers = (users ?? new Dictionary<Guid, string>())
            .Select(u => new BranchTestingUnitUserValueObject(Id, u.Key, u.Value))
            .ToList();
    }
}
