/*
 * Stores one service's price on one main price list, together with value copies of the list and of
 * the service. The queries in MainPriceListServiceManager filter on these copies. The copies are
 * records and are replaced whole: SetMainPriceList refreshes the list copy after the list changes,
 * and UpdateService refreshes the service copy. The price changes only through UpdatePrice.
 */
using gardenor.lims.adminpanel.Args.MainPriceListService;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace gardenor.lims.adminpanel.MainPriceListService;

/// <summary>
/// A service's price on a main price list, with copies of the list and the service.
/// </summary>
public class MainPriceListServiceEntity : AggregateRoot<Guid>, IMultiTenant
{
    public Guid? TenantId { get; private set; }

    public decimal ServicePrice { get; private set; }

    public MainPriceListValueObject MainPriceList { get; private set; }

    public MainPriceListServiceValueObject Service { get; private set; }

    private MainPriceListServiceEntity()
    {
    }

    private MainPriceListServiceEntity(CreateMainPriceListServiceArgs args) : base(args.Id)
    {
        ServicePrice = args.ServicePrice;
        // Both copies are built from the args' nested list and service values at creation.
        MainPriceList = new MainPriceListValueObject(args.MainPriceList.Id, args.MainPriceList.Code, args.MainPriceList.Name,
            args.MainPriceList.ActiveStatus);
        Service = new MainPriceListServiceValueObject(args.Service.Id, args.Service.Code, args.Service.HISCode, args.Service.Name,
            args.Service.ServiceType, args.Service.Taxable, args.Service.Discountable, args.Service.PreAuthorization,
            args.Service.Refundable, args.Service.IsPrintable, args.Service.IsProfile, args.Service.IsActive);
    }

    public static MainPriceListServiceEntity Create(CreateMainPriceListServiceArgs args) => new(args);

    /// <summary>
    /// The value is not checked here; a raise or discount passes in its computed, unrounded amount.
    /// </summary>
    public void UpdatePrice(decimal servicePrice) => ServicePrice = servicePrice;

    /// <summary>
    /// The with expression builds a new record that keeps the list Id and replaces only the code,
    /// name and status.
    /// </summary>
    public void SetMainPriceList(string code, string name, bool activeStatus) =>
        MainPriceList = MainPriceList with { Code = code, Name = name, ActiveStatus = activeStatus };

    public void UpdateService(UpdateServiceValueObjectArgs args) =>
        Service = Service with
        {
            Code = args.Code,
            HISCode = args.HISCode,
            Name = args.Name,
            ServiceType = args.ServiceType,
            Taxable = args.Taxable,
            Discountable = args.Discountable,
            PreAuthorization = args.PreAuthorization,
            Refundable = args.Refundable,
            IsPrintable = args.IsPrintable,
            IsProfile = args.IsProfile,
            IsActive = args.IsActive ?? Service.IsActive
        };
}
