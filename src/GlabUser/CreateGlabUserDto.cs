namespace gardenor.lims.adminpanel.GlabUser;

/// <summary>
/// A staff user to create with its login user. Code is the user's GLAB code, if GLAB gave one; a
/// Password with ":" in it is taken as already hashed.
/// </summary>
public class CreateGlabUserDto
{
    public string? Code { get; set; }

    public Guid UserId { get; set; }

    public string UserName { get; set; }

    public string Email { get; set; }

    public string? Password { get; set; }

    public string? PhoneNumber { get; set; }

    public string? GivenName { get; set; }

    public string? MiddleName { get; set; }

    public string? LastName { get; set; }

    public bool IsActive { get; set; }

    public bool LockoutEnabled { get; set; }

    public Guid? UserPhoto { get; set; }

    public Guid? SignatureImage { get; set; }

    public List<string>? Attachments { get; set; }

    public string? EmployeeID { get; set; }

    public DateTime? EmploymentDate { get; set; }

    public string? IdentityNumber { get; set; }
}
