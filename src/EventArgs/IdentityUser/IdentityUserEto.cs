namespace gardenor.lims.adminpanel.EventArgs.IdentityUser;

/// <summary>
/// A login user as an identity user event carries it, without the names that GardenorUserEto has.
/// </summary>
public class IdentityUserEto
{
    public Guid Id { get; set; }

    public Guid? TenantId { get; set; }

    public string UserName { get; set; }

    public string Email { get; set; }

    public string PhoneNumber { get; set; }

    public bool IsActive { get; set; }
}
