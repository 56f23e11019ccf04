namespace gardenor.lims.adminpanel.Enums;

/// <summary>
/// What was done to a main price list's services; the log text is the resource
/// "MainPriceListLogActionEnum:{value}".
/// </summary>
public enum MainPriceListLogActionEnum
{
    AddService = 1,
    UpdateServicePrice = 2,
    RemoveService = 3,
    RaiseMainPriceList = 4,
    DiscountMainPriceList = 5,
    UploadMainPriceList = 6
}
