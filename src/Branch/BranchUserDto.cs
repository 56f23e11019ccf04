/*
 * Carries one user of a branch outward: the branch id, user id and user name, all set by the
 * constructor.
 */
namespace gardenor.lims.adminpanel.Branch;

public class BranchUserDto
{
    public Guid BranchId { get; set; }

    public Guid UserId { get; set; }

    public string UserName { get; set; }

    public BranchUserDto(Guid branchId, Guid userId, string userName)
    {
        BranchId = branchId;
        UserId = userId;
        UserName = userName;
    }
}
