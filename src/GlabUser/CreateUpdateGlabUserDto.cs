/*
 * Holds the staff user fields that GlabUserEntity keeps, except its tenant, password, creation and
 * last login times, branch roles and additional info; the create request adds the password.
 */
namespace gardenor.lims.adminpanel.GlabUser;

/// <summary>
/// The staff-user fields that creating and updating a staff user share.
/// </summary>
public abstract class CreateUpdateGlabUserDto
{
    public string? Code { get; set; }

    /// <summary>
    /// The identity login user this staff user is tied to.
    /// </summary>
    public Guid UserId { get; set; }

    public string UserName { get; set; }

    public string Email { get; set; }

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
