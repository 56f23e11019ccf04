/*
 * A country's new name, keyed by country id within its tenant.
 */
namespace gardenor.lims.adminpanel.LocalEventArgs.Country;

public class CountryUpdatedLocalEto
{
    public Guid TenantId { get; set; }

    public Guid CountryId { get; set; }

    public string CountryName { get; set; }
}
