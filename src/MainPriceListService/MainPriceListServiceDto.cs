/*
 * Carries one priced service out to callers as a flat object: the entity id, the copied list id,
 * code, name and status, the copied service id, codes, name, type and flags, and the price.
 * Nothing is derived here; each constructor argument goes to the property of the same name.
 */
using gardenor.lims.adminpanel.Enums;

namespace gardenor.lims.adminpanel.MainPriceListService;

public class MainPriceListServiceDto : EntityDto<Guid>
{
    public Guid MainPriceListId { get; set; }

    public string MainPriceListCode { get; set; }

    public string MainPriceListName { get; set; }

    /// <summary>
    /// This is the list's status as copied onto the priced service. IsActive below is the service's
    /// own flag, so one can be true while the other is false.
    /// </summary>
    public bool MainPriceListActiveStatus { get; set; }

    public Guid ServiceId { get; set; }

    public string ServiceHISCode { get; set; }

    public string ServiceCode { get; set; }

    public string ServiceName { get; set; }

    public decimal ServicePrice { get; set; }

    public ServiceTypeEnum ServiceType { get; set; }

    public bool Taxable { get; set; }

    public bool Discountable { get; set; }

    public bool PreAuthorization { get; set; }

    public bool Refundable { get; set; }

    public bool IsPrintable { get; set; }

    public bool IsProfile { get; set; }

    public bool IsActive { get; set; }

    public MainPriceListServiceDto(Guid id, Guid mainPriceListId, string mainPriceListCode, string mainPriceListName,
        bool mainPriceListActiveStatus, Guid serviceId, string serviceHISCode, string serviceCode, string serviceName, decimal servicePrice,
        ServiceTypeEnum serviceType, bool taxable, bool discountable, bool preAuthorization, bool refundable, bool isPrintable,
        bool isProfile, bool isActive)
    {
        Id = id;
        MainPriceListId = mainPriceListId;
        MainPriceListCode = mainPriceListCode;
        MainPriceListName = mainPriceListName;
        MainPriceListActiveStatus = mainPriceListActiveStatus;
        ServiceId = serviceId;
        ServiceHISCode = serviceHISCode;
        ServiceCode = serviceCode;
        ServiceName = serviceName;
        ServicePrice = servicePrice;
        ServiceType = serviceType;
        Taxable = taxable;
        Discountable = discountable;
        PreAuthorization = preAuthorization;
        Refundable = refundable;
        IsPrintable = isPrintable;
        IsProfile = isProfile;
        IsActive = isActive;
    }
}
