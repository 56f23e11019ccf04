/*
 * Describes one main price list log entry: its type, its time and optional creator, the list, the
 * action, optional service details, old and updated prices, raise and discount percentages, and a
 * description.
 */
using gardenor.lims.adminpanel.Enums;

namespace gardenor.lims.adminpanel.Args.MainPriceList;

public class CreateMainPriceListLogArgs
{
    public LogTypeEnum LogType { get; set; }

    public DateTime CreationTime { get; set; }

    public Guid? CreatorId { get; set; }

    public string? CreatorName { get; set; }

    public Guid MainPriceListId { get; set; }

    public string MainPriceListCode { get; set; }

    public string MainPriceListName { get; set; }

    public MainPriceListLogActionEnum Action { get; set; }

    public Guid? ServiceId { get; set; }

    public string? ServiceCode { get; set; }

    public string? ServiceHISCode { get; set; }

    public string? ServiceName { get; set; }

    /// <summary>
    /// These prices and percentages are nullable, so an entry can record an action with no service
    /// price.
    /// </summary>
    public decimal? ServiceOldPrice { get; set; }

    public decimal? ServiceUpdatedPrice { get; set; }

    public decimal? RaisePercentage { get; set; }

    public decimal? DiscountPersentage { get; set; }

    public string ActionDescription { get; set; }
}
