namespace gardenor.lims.adminpanel.Identity;

/// <summary>
/// Filters of the user list: parts of the phone number, e-mail and user name, and role ids of which
/// a user must hold one.
/// </summary>
public class IdentityUserGetListDto : PagedAndSortedResultRequestDto
{
    public string? PhoneNumber { get; set; }

    public string? Email { get; set; }

    public string? UserName { get; set; }

    public IEnumerable<Guid>? Roles { get; set; }
}
