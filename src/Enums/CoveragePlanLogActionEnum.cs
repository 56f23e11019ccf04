namespace gardenor.lims.adminpanel.Enums;

/// <summary>
/// What was done to a coverage plan's services; the log text is the resource
/// "CoveragePlanLogActionEnum:{value}".
/// </summary>
public enum CoveragePlanLogActionEnum
{
    AddService = 1,
    UpdateServicePrice = 2,
    RemoveService = 3,
    RaisePrices = 4,
    DiscountPrices = 5
}
