/*
 * Stores one entry of a main price list's log as an immutable record inside the list's
 * MainPriceListLogs, so the entry has no id of its own. Create copies every field from
 * CreateMainPriceListLogArgs, and the init-only properties keep the entry as it was written.
 * Because this is a record, two entries with equal fields compare equal. In the log events that
 * MainPriceListServiceManager publishes, the old price is set only for a price update or a
 * removal, the updated price only for an add or a price update, and a percentage only for a raise
 * or a discount.
 */
using gardenor.lims.adminpanel.Args.MainPriceList;
using gardenor.lims.adminpanel.Enums;

namespace gardenor.lims.adminpanel.MainPriceList;

/// <summary>
/// One entry of a main price list's log: what was done to which service, by whom, with the prices
/// or percentage involved.
/// </summary>
public record MainPriceListLogValueObject
{
    public LogTypeEnum LogType { get; init; }

    public DateTime CreationTime { get; init; }

    public Guid? CreatorId { get; init; }

    public string? CreatorName { get; init; }

    public Guid MainPriceListId { get; init; }

    public string MainPriceListCode { get; init; }

    public string MainPriceListName { get; init; }

    public MainPriceListLogActionEnum Action { get; init; }

    public Guid? ServiceId { get; init; }

    public string? ServiceCode { get; init; }

    public string? ServiceHISCode { get; init; }

    public string? ServiceName { get; init; }

    public decimal? ServiceOldPrice { get; init; }

    public decimal? ServiceUpdatedPrice { get; init; }

    public decimal? RaisePercentage { get; init; }

    public decimal? DiscountPersentage { get; init; }

    public string ActionDescription { get; init; }

    /// <summary>
    /// LogType and CreationTime come from the args like every other field, so the caller chooses
    /// the entry's time.
    /// </summary>
    public static MainPriceListLogValueObject Create(CreateMainPriceListLogArgs args) => new()
    {
        LogType = args.LogType,
        CreationTime = args.CreationTime,
        CreatorId = args.CreatorId,
        CreatorName = args.CreatorName,
        MainPriceListId = args.MainPriceListId,
        MainPriceListCode = args.MainPriceListCode,
        MainPriceListName = args.MainPriceListName,
        Action = args.Action,
        ServiceId = args.ServiceId,
        ServiceCode = args.ServiceCode,
        ServiceHISCode = args.ServiceHISCode,
        ServiceName = args.ServiceName,
        ServiceOldPrice = args.ServiceOldPrice,
        ServiceUpdatedPrice = args.ServiceUpdatedPrice,
        RaisePercentage = args.RaisePercentage,
        DiscountPersentage = args.DiscountPersentage,
        ActionDescription = args.ActionDescription
    };
}
