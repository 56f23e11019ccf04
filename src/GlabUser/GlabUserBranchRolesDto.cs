/*
 * Names one branch and the roles held there, without the user ids that GlabUserBranchRoleDto adds;
 * the constructor sets all three values as given.
 */
namespace gardenor.lims.adminpanel.GlabUser;

public class GlabUserBranchRolesDto
{
    public Guid AuthorityBranchId { get; set; }

    public string AuthorityBranchName { get; set; }

    public List<string> Roles { get; set; }

    public GlabUserBranchRolesDto(Guid authorityBranchId, string authorityBranchName, List<string> roles)
    {
        AuthorityBranchId = authorityBranchId;
        AuthorityBranchName = authorityBranchName;
        Roles = roles;
    }
}
