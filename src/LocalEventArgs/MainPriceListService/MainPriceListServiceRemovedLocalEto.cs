/*
 * One service taken off one main price list, named by both ids.
 */
namespace gardenor.lims.adminpanel.LocalEventArgs.MainPriceListService;

public class MainPriceListServiceRemovedLocalEto
{
    public Guid TenantId { get; set; }

    public Guid MainPriceListId { get; set; }

    public Guid ServiceId { get; set; }
}
