/*
 * Copies a service just added to a main price list: its price, codes, name, type, active status
 * and flags. The full entry travels with the event, so a receiver can build its own copy from this
 * alone.
 */
using gardenor.lims.adminpanel.Enums;

namespace gardenor.lims.adminpanel.LocalEventArgs.MainPriceListService;

public class MainPriceListServiceAddedLocalEto
{
    public Guid TenantId { get; set; }

    public Guid MainPriceListId { get; set; }

    public Guid ServiceId { get; set; }

    public decimal ServicePrice { get; set; }

    public string ServiceCode { get; set; }

    public string ServiceHISCode { get; set; }

    public string ServiceName { get; set; }

    public ServiceTypeEnum ServiceType { get; set; }

    public bool IsActive { get; set; }

    public bool Taxable { get; set; }

    public bool Discountable { get; set; }

    public bool PreAuthorization { get; set; }

    public bool Refundable { get; set; }

    public bool IsPrintable { get; set; }

    public bool IsProfile { get; set; }
}
