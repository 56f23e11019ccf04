/*
 * A raise percentage applied to one main price list, keyed by tenant and list id.
 */
namespace gardenor.lims.adminpanel.LocalEventArgs.MainPriceListService;

public class MainPriceListRaiseAppliedLocalEto
{
    public Guid TenantId { get; set; }

    public Guid MainPriceListId { get; set; }

    public decimal RaisePercentage { get; set; }
}
