namespace gardenor.lims.adminpanel.GlabUser;

/// <summary>
/// A staff user to create with its login user. Code is the user's GLAB code, if GLAB gave one; a
/// Password with ":" in it is taken as already hashed.
/// </summary>
public class CreateGlabUserDto : CreateUpdateGlabUserDto
{
    public string? Password { get; set; }
}
