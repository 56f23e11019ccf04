namespace gardenor.lims.adminpanel.IdentityType;

/// <summary>
/// An identity type as its entity change events carry it to other services.
/// </summary>
public class IdentityTypeEto
{
    public Guid Id { get; set; }

    public Guid? TenantId { get; set; }

    public string Name { get; set; }

    public int EntityVersion { get; set; }
}
