namespace gardenor.lims.adminpanel.State;

/// <summary>
/// A state as its entity change events carry it to other services.
/// </summary>
public class StateEto
{
    public Guid Id { get; set; }

    public Guid? TenantId { get; set; }

    public string Name { get; set; }

    public Guid CountryId { get; set; }

    public string CountryName { get; set; }

    public int EntityVersion { get; set; }
}
