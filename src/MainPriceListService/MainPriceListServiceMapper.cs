/*
 * Extension methods that convert main-price-list-service entities, list requests and added-service
 * events into the DTO and args types used elsewhere. Each method copies fields directly, with no
 * validation or computation.
 */
using gardenor.lims.adminpanel.Args.CoveragePlanService;
using gardenor.lims.adminpanel.Args.MainPriceListService;
using gardenor.lims.adminpanel.LocalEventArgs.MainPriceListService;
using gardenor.lims.adminpanel.MainPriceList;
using gardenor.lims.adminpanel.MainPriceListService;

namespace gardenor.lims.adminpanel.MainPriceListService;

public static class MainPriceListServiceMapper
{
    /// <summary>
    /// Uses a positional constructor, so the argument order must match MainPriceListServiceDto's
    /// parameter order; HISCode comes before Code here. The MainPriceList and Service navigation
    /// properties must be loaded, because every list and service field is read through them.
    /// </summary>
    public static MainPriceListServiceDto ToMainPriceListServiceDto(this MainPriceListServiceEntity source)
    {
        return new MainPriceListServiceDto(
            source.Id,
            // Main Price List Details
            source.MainPriceList.Id,

            source.MainPriceList.Code,

            source.MainPriceList.Name,

            source.MainPriceList.ActiveStatus,

            // Service Details
            source.Service.Id,

            source.Service.HISCode,

            source.Service.Code,

            source.Service.Name,

            source.ServicePrice,

            source.Service.ServiceType,

            source.Service.Taxable,

            source.Service.Discountable,

            source.Service.PreAuthorization,

            source.Service.Refundable,

            source.Service.IsPrintable,
            
            source.Service.IsProfile,

            source.Service.IsActive);
    }

    /// <summary>
    /// Copies each filter from the list request into the query args one to one. PriceFrom and
    /// PriceTo are passed unchanged, with no check that the range is in order.
    /// </summary>
    public static MainPriceListServiceCreateFilteredQueryArgs ToMainPriceListServiceCreateFilteredQueryArgs(
        this MainPriceListServiceGetListDto source)
    {
        return new MainPriceListServiceCreateFilteredQueryArgs()
        {
            MainPriceListId = source.MainPriceListId,
            ServiceId = source.ServiceId,
            Code = source.Code,
            HISCode = source.HISCode,
            Name = source.Name,
            ServiceType =source.ServiceType,
            PriceFrom = source.PriceFrom,
            PriceTo = source.PriceTo,
            IsActive =source.IsActive,
            Taxable = source.Taxable,
            Discountable=source.Discountable,
            PreAuthorization = source.PreAuthorization,
            Refundable = source.Refundable,
            IsPrintable = source.IsPrintable,
            IsProfile = source.IsProfile
        };
    }
    
    /// <summary>
    /// Builds add args straight from the event, and the event's ServiceHISCode lands in
    /// ServiceHisCode. The flags come from the event itself, whereas the service-added handler
    /// reads them from the stored service entity.
    /// </summary>
    public static AddPriceListServiceArgs ToAddPriceListServiceArgs(this MainPriceListServiceAddedLocalEto source)
    {
        return new AddPriceListServiceArgs
        {
            MainPriceListId = source.MainPriceListId,
            ServiceId = source.ServiceId,
            ServiceCode = source.ServiceCode,
            ServiceHisCode = source.ServiceHISCode,
            ServiceName = source.ServiceName,
            ServiceType = source.ServiceType,
            ServicePrice = source.ServicePrice,
            IsActive = source.IsActive,
            Taxable = source.Taxable,
            Discountable = source.Discountable,
            PreAuthorization = source.PreAuthorization,
            Refundable = source.Refundable,
            IsPrintable = source.IsPrintable,
            IsProfile = source.IsProfile
        };
    }
}
