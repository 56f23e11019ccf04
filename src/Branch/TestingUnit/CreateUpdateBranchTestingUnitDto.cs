namespace gardenor.lims.adminpanel.Branch.TestingUnit;

/// <summary>
/// A testing unit of a branch with the full set of its users.
/// </summary>
public class CreateUpdateBranchTestingUnitDto
{
    public Guid BranchId { get; set; }

    public string Name { get; set; }

    public List<TestingUnitUserDto>? Users { get; set; }
}
