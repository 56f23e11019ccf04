namespace gardenor.lims.adminpanel.Args;

public static partial class GlabUserArgs
{
    /// <summary>
    /// The new profile of a staff user. A null Code or Password keeps the stored one; null Attachments
    /// leave none.
    /// </summary>
    public class UpdateGlabUserArgs
    {
        public string? Code { get; set; }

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
}
