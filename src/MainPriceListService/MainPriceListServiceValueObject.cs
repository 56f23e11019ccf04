using gardenor.lims.adminpanel.Enums;

namespace gardenor.lims.adminpanel.MainPriceListService;

/// <summary>
/// The service a price is for, with a copy of its codes, name, type and flags.
/// </summary>
public record MainPriceListServiceValueObject(Guid Id, string Code, string HISCode, string Name, ServiceTypeEnum ServiceType,
    bool Taxable, bool Discountable, bool PreAuthorization, bool Refundable, bool IsPrintable, bool IsProfile, bool IsActive);
