/*
 * Request to price one service on one list, naming both by id.
 */
namespace gardenor.lims.adminpanel.MainPriceListService;

public class CreateUpdateMainPriceListServiceDto
{
    public Guid MainPriceListId { get; set; }

    public Guid ServiceId { get; set; }

    public decimal ServicePrice { get; set; }
}
