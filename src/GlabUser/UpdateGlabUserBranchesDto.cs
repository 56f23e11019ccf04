namespace gardenor.lims.adminpanel.GlabUser;

/// <summary>
/// The branches of a login user, to send to GLAB.
/// </summary>
public class UpdateGlabUserBranchesDto
{
    public Guid UserId { get; set; }

    public List<Guid> BranchIds { get; set; } = new();
}
