/*
 * A user assigned to a testing unit, carrying the unit's long id next to the user's id and name.
 */
namespace gardenor.lims.adminpanel.Branch.TestingUnit;

public class BranchTestingUnitUserDto
{
    public long TestingUnitId { get; set; }

    public Guid UserId { get; set; }

    public string UserName { get; set; }

    public BranchTestingUnitUserDto(long testingUnitId, Guid userId, string userName)
    {
        TestingUnitId = testingUnitId;
        UserId = userId;
        UserName = userName;
    }
}
