// Stand-in for the GLAB user events of the product's shared contracts (shared.GlabUsers), which no
// registry serves: GLAB sync sends the created, updated and reset-password events to adminpanel, and
// adminpanel sends the Send* events about the staff users it creates, updates and deletes.
namespace shared.GlabUsers
{
    public class GlabUserCreatedEto
    {
        public string Code { get; set; }

        public string UserName { get; set; }

        public string Name { get; set; }

        public string? PhoneNumber { get; set; }

        public string Password { get; set; }

        public string Email { get; set; }

        public bool IsActive { get; set; }

        public Guid? UserPhoto { get; set; }

        public string TenantName { get; set; }
    }

    public class GlabUserUpdatedEto
    {
        public string Code { get; set; }

        public string UserName { get; set; }

        public string Name { get; set; }

        public string? PhoneNumber { get; set; }

        public string Password { get; set; }

        public string Email { get; set; }

        public bool IsActive { get; set; }

        public Guid? UserPhoto { get; set; }

        public string TenantName { get; set; }
    }

    public class GlabUserResetPasswordEto
    {
        public string UserName { get; set; }

        public string NewPassword { get; set; }

        public string TenantName { get; set; }
    }

    public class SendCreateGlabUser
    {
        // The staff user's id in adminpanel.
        public Guid UserId { get; set; }

        public string UserName { get; set; }

        public string Email { get; set; }

        public string Password { get; set; }

        public string PhoneNumber { get; set; }

        public string Name { get; set; }

        public string SurName { get; set; }

        public bool IsActive { get; set; }

        public bool LockoutEnabled { get; set; }

        public Guid? UserPhoto { get; set; }

        public Guid? SignatureImage { get; set; }

        public List<string> Attachments { get; set; }

        public string EmployeeID { get; set; }

        public DateTime? EmploymentDate { get; set; }

        public string IdentityNumber { get; set; }

        public Guid? CurrentUserId { get; set; }

        public string? CurrentUserName { get; set; }

        public Guid? TenantId { get; set; }
    }

    public class SendUpdateGlabUser
    {
        public Guid Id { get; set; }

        // The login user's id.
        public Guid UserId { get; set; }

        public string UserName { get; set; }

        public string Email { get; set; }

        public string Password { get; set; }

        public string PhoneNumber { get; set; }

        public string GivenName { get; set; }

        public string MiddleName { get; set; }

        public string LastName { get; set; }

        public bool IsActive { get; set; }

        public bool LockoutEnabled { get; set; }

        public Guid? UserPhoto { get; set; }

        public Guid? SignatureImage { get; set; }

        public List<string> Attachments { get; set; }

        public string EmployeeID { get; set; }

        public DateTime? EmploymentDate { get; set; }

        public string IdentityNumber { get; set; }

        public Guid? CurrentUserId { get; set; }

        public string? CurrentUserName { get; set; }

        public Guid? TenantId { get; set; }
    }

    public class SendDeleteGlabUser
    {
        public Guid Id { get; set; }

        public Guid UserId { get; set; }

        public Guid? CurrentUserId { get; set; }

        public string? CurrentUserName { get; set; }

        public Guid? TenantId { get; set; }
    }
}
