/*
 * Returns the roles a staff user holds in one branch, with the values of
 * GlabUserBranchAuthorityRoleValueObject except IsDefault.
 */
namespace gardenor.lims.adminpanel.GlabUser.Dtos;

public class GlabUserBranchRoleDto
{
    public Guid GlabUserId { get; set; }

    /// <summary>
    /// The identity login user, beside the staff user id GlabUserId.
    /// </summary>
    public Guid UserId { get; set; }

    public Guid AuthorityBranchId { get; set; }

    public string AuthorityBranchName { get; set; }

    public List<string> Roles { get; set; }

    public GlabUserBranchRoleDto(Guid glabUserId, Guid userId, Guid authorityBranchId, string authorityBranchName, List<string> roles)
    {
        GlabUserId = glabUserId;
        UserId = userId;
        AuthorityBranchId = authorityBranchId;
        AuthorityBranchName = authorityBranchName;
        Roles = roles;
    }
}
