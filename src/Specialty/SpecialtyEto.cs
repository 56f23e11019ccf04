namespace gardenor.lims.adminpanel.Specialty;

/// <summary>
/// A specialty as its entity change events carry it to other services.
/// </summary>
public class SpecialtyEto
{
    public Guid Id { get; set; }

    public Guid? TenantId { get; set; }

    public string Name { get; set; }

    public int EntityVersion { get; set; }
}
