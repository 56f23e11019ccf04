namespace gardenor.lims.adminpanel.CoveragePlan;

/// <summary>
/// A main price list a coverage plan takes prices from, with the discount it gives on the list
/// prices and the share of the discounted price that the plan covers.
/// </summary>
public record CoveragePlanPriceListValueObject(Guid PriceListId, string PriceListCode, string PriceListName, decimal DiscountPercentage,
    decimal CoveragePercentage);
