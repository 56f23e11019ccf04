/*
 * Main price list service creation input: an id and a price, with nested price list and service
 * references.
 */
namespace gardenor.lims.adminpanel.Args.MainPriceListService;

public class CreateMainPriceListServiceArgs
{
    public Guid Id { get; set; }

    public decimal ServicePrice { get; set; }

    public CreateMainPriceListValueObjectArgs MainPriceList { get; set; }

    public CreateServiceValueObjectArgs Service { get; set; }
}
