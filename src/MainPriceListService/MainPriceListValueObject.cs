namespace gardenor.lims.adminpanel.MainPriceListService;

/// <summary>
/// The main price list a priced service is on, with a copy of its code, name and status.
/// </summary>
public record MainPriceListValueObject(Guid Id, string Code, string Name, bool ActiveStatus);
