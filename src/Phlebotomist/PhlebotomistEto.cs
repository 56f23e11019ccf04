namespace gardenor.lims.adminpanel.Phlebotomist;

/// <summary>
/// A phlebotomist as its entity change events carry it to other services.
/// </summary>
public class PhlebotomistEto
{
    public Guid Id { get; set; }

    public Guid? TenantId { get; set; }

    public string Name { get; set; }

    public Guid UserId { get; set; }

    public int EntityVersion { get; set; }
}
