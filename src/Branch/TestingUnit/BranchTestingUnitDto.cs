/*
 * A branch's testing unit as returned to callers, identified by its long id within the branch,
 * with the users assigned to it.
 */
namespace gardenor.lims.adminpanel.Branch.TestingUnit;

public class BranchTestingUnitDto
{
    public Guid BranchId { get; set; }

    public long Id { get; set; }

    public string Name { get; set; }

    public List<BranchTestingUnitUserDto> Users { get; set; }

    public BranchTestingUnitDto(Guid branchId, long id, string name, List<BranchTestingUnitUserDto> users)
    {
        BranchId = branchId;
        Id = id;
        Name = name;
        Users = users;
    }
}
