using gardenor.lims.adminpanel.Enums;

namespace gardenor.lims.adminpanel.LocalEventArgs.MainPriceListService;

/// <summary>
/// Something done to a main price list's services, to be written to the list's log.
/// </summary>
public class MainPriceListServiceActionDoneEto
{
    public Guid TenantId { get; set; }

    public Guid MainPriceListId { get; set; }

    public MainPriceListLogActionEnum Action { get; set; }

    public Guid? CreatorId { get; set; }

    public string? CreatorName { get; set; }

    public Guid? ServiceId { get; set; }

    public string? ServiceCode { get; set; }

    public string? ServiceHISCode { get; set; }

    public string? ServiceName { get; set; }

    public decimal? ServiceOldPrice { get; set; }

    public decimal? ServiceUpdatedPrice { get; set; }

    public decimal? RaisePercentage { get; set; }

    public decimal? DiscountPersentage { get; set; }
}
