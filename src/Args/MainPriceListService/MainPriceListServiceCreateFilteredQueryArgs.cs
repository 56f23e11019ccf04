/*
 * Filters for one main price list's services. Only MainPriceListId is non-nullable; every other
 * filter can be left null.
 */
using gardenor.lims.adminpanel.Enums;

namespace gardenor.lims.adminpanel.Args.MainPriceListService;

public class MainPriceListServiceCreateFilteredQueryArgs
{
    public Guid MainPriceListId { get; set; }

    public Guid? ServiceId { get; set; }

    public string? Code { get; set; }

    public string? HISCode { get; set; }

    public string? Name { get; set; }

    public ServiceTypeEnum? ServiceType { get; set; }

    /// <summary>
    /// A lower and an upper price, each nullable, so one can be given without the other.
    /// </summary>
    public decimal? PriceFrom { get; set; }

    public decimal? PriceTo { get; set; }

    public bool? IsActive { get; set; }

    public bool? Taxable { get; set; }

    public bool? Discountable { get; set; }

    public bool? PreAuthorization { get; set; }

    public bool? Refundable { get; set; }

    public bool? IsPrintable { get; set; }

    public bool? IsProfile { get; set; }
}
