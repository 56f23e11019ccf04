/*
 * A main price list's new code and name, keyed by its id within the tenant.
 */
namespace gardenor.lims.adminpanel.LocalEventArgs.MainPriceList;

public class MainPriceListUpdatedLocalEto
{
    public Guid TenantId { get; set; }

    public Guid MainPriceListId { get; set; }

    public string MainPriceListCode { get; set; }

    public string MainPriceListName { get; set; }
}
