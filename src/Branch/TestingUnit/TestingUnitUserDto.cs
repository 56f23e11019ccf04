/*
 * A user to assign to a testing unit, given by id and name.
 */
namespace gardenor.lims.adminpanel.Branch.TestingUnit;

public class TestingUnitUserDto
{
    public Guid UserId { get; set; }

    public string UserName { get; set; }
}
