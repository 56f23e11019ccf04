namespace gardenor.lims.EtoEventArgs;

/// <summary>
/// A login user as the identity side publishes it.
/// </summary>
public class GardenorUserEto
{
    public Guid Id { get; set; }

    public Guid? TenantId { get; set; }

    public string UserName { get; set; }

    public string Email { get; set; }

    public string Name { get; set; }

    public string Surname { get; set; }

    public string PhoneNumber { get; set; }

    public bool IsActive { get; set; }
}
