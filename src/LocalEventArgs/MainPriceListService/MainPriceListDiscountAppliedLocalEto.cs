/*
 * A discount percentage applied to one main price list, keyed by tenant and list id.
 */
namespace gardenor.lims.adminpanel.LocalEventArgs.MainPriceListService;

public class MainPriceListDiscountAppliedLocalEto
{
    public Guid TenantId { get; set; }

    public Guid MainPriceListId { get; set; }

    public decimal DiscountPercentage { get; set; }
}
