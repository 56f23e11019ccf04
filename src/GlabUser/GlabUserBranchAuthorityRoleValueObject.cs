namespace gardenor.lims.adminpanel.GlabUser;

/// <summary>
/// The roles a staff user has in one branch, as the branch authority module gives them.
/// </summary>
public record GlabUserBranchAuthorityRoleValueObject(Guid GlabUserId, Guid UserId, Guid AuthorityBranchId, string AuthorityBranchName,
    List<string> Roles, bool IsDefault)
{
    public static GlabUserBranchAuthorityRoleValueObject Create(Guid glabUserId, Guid userId, Guid authorityBranchId,
        string authorityBranchName, List<string> roles, bool isDefault) =>
        new(glabUserId, userId, authorityBranchId, authorityBranchName, roles, isDefault);
}
