namespace gardenor.lims.adminpanel.Organization;

/// <summary>
/// An organization as its entity change events carry it to other services.
/// </summary>
public class OrganizationEto
{
    public Guid Id { get; set; }

    public Guid? TenantId { get; set; }

    public string Name { get; set; }

    public int EntityVersion { get; set; }
}
