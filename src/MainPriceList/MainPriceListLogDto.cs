/*
 * Carries one log entry of a main price list to callers as a flat object. It holds the list's id,
 * code and name, the action, the service's ids, codes and name, the price before and after, any
 * raise or discount percentage, who acted and when, and a description of the action. The service,
 * price, percentage and creator fields are nullable because not every action has them; a list-wide
 * raise, for example, names no service. The constructor sets every value once.
 */
using gardenor.lims.adminpanel.Enums;

namespace gardenor.lims.adminpanel.MainPriceList;

public class MainPriceListLogDto
{
    public Guid MainPriceListId { get; set; }

    public string MainPriceListCode { get; set; }

    public string MainPriceListName { get; set; }

    public MainPriceListLogActionEnum Action { get; set; }

    public Guid? ServiceId { get; set; }

    public string? ServiceHISCode { get; set; }

    public string? ServiceCode { get; set; }

    public string? ServiceName { get; set; }

    public decimal? ServiceOldPrice { get; set; }

    public decimal? ServiceUpdatedPrice { get; set; }

    public decimal? DiscountPersentage { get; set; }

    public decimal? RaisePercentage { get; set; }

    public Guid? CreatorId { get; set; }

    /// <summary>
    /// Creator holds the acting user's name, and CreatorId holds that user's id.
    /// </summary>
    public string? Creator { get; set; }

    public string ActionDescription { get; set; }

    public DateTime CreationTime { get; set; }

    public MainPriceListLogDto(Guid mainPriceListId, string mainPriceListCode, string mainPriceListName, MainPriceListLogActionEnum action,
        Guid? serviceId, string? serviceHISCode, string? serviceCode, string? serviceName, decimal? serviceOldPrice,
        decimal? serviceUpdatedPrice, decimal? discountPersentage, decimal? raisePercentage, Guid? creatorId, string? creator,
        string actionDescription, DateTime creationTime)
    {
        MainPriceListId = mainPriceListId;
        MainPriceListCode = mainPriceListCode;
        MainPriceListName = mainPriceListName;
        Action = action;
        ServiceId = serviceId;
        ServiceHISCode = serviceHISCode;
        ServiceCode = serviceCode;
        ServiceName = serviceName;
        ServiceOldPrice = serviceOldPrice;
        ServiceUpdatedPrice = serviceUpdatedPrice;
        DiscountPersentage = discountPersentage;
        RaisePercentage = raisePercentage;
        CreatorId = creatorId;
        Creator = creator;
        ActionDescription = actionDescription;
        CreationTime = creationTime;
    }
}
