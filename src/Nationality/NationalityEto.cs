namespace gardenor.lims.adminpanel.Nationality;

/// <summary>
/// A nationality as its entity change events carry it to other services.
/// </summary>
public class NationalityEto
{
    public Guid Id { get; set; }

    public Guid? TenantId { get; set; }

    public string Name { get; set; }

    public int EntityVersion { get; set; }
}
