/*
 * A currency changed; carries only its id and tenant, not the new values.
 */
namespace gardenor.lims.adminpanel.LocalEventArgs.Currency;

public class CurrencyUpdatedEto
{
    public Guid TenantId { get; set; }

    public Guid CurrencyId { get; set; }
}
