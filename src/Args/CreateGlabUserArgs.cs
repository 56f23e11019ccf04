namespace gardenor.lims.adminpanel.Args;

// The staff user Args are nested in GlabUserArgs, as GlabUserMapper names them GlabUserArgs.X.
public static partial class GlabUserArgs
{
    /// <summary>
    /// A staff user to create; without a Code the manager gives it the next one.
    /// </summary>
    public class CreateGlabUserArgs
    {
        public Guid Id { get; set; }

        public Guid UserId { get; set; }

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
