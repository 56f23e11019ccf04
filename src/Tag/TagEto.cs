namespace gardenor.lims.adminpanel.Tag;

/// <summary>
/// A tag as its entity change events carry it to other services.
/// </summary>
public class TagEto
{
    public Guid Id { get; set; }

    public Guid? TenantId { get; set; }

    public string Name { get; set; }

    public int EntityVersion { get; set; }
}
