namespace gardenor.lims.adminpanel.Country;

/// <summary>
/// A country as its entity change events carry it to other services.
/// </summary>
public class CountryEto
{
    public Guid Id { get; set; }

    public Guid? TenantId { get; set; }

    public string Name { get; set; }

    public int EntityVersion { get; set; }
}
