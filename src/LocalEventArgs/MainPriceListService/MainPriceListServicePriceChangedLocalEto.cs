/*
 * One service's new price within one main price list; only the new price is carried, not the old.
 */
namespace gardenor.lims.adminpanel.LocalEventArgs.MainPriceListService;

public class MainPriceListServicePriceChangedLocalEto
{
    public Guid TenantId { get; set; }

    public Guid MainPriceListId { get; set; }

    public Guid ServiceId { get; set; }

    public decimal ServicePrice { get; set; }
}
