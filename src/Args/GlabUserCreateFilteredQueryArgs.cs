namespace gardenor.lims.adminpanel.Args;

public static partial class GlabUserArgs
{
    /// <summary>
    /// Filters of the staff user list; Name is part of the given, middle or last name, Roles and
    /// BranchIds match the user's branch roles.
    /// </summary>
    public class GlabUserCreateFilteredQueryArgs
    {
        public List<Guid>? Ids { get; set; }

        public List<Guid>? UserIds { get; set; }

        public string? UserName { get; set; }

        public string? Email { get; set; }

        public string? Name { get; set; }

        public string? PhoneNumber { get; set; }

        public bool? IsActive { get; set; }

        public string? EmployeeID { get; set; }

        public string? IdentityNumber { get; set; }

        public List<string>? Roles { get; set; }

        public List<Guid>? BranchIds { get; set; }
    }
}
