namespace gardenor.lims.adminpanel.CoveragePlan;

/// <summary>
/// A main price list chosen for a coverage plan, with the plan's coverage and discount percentages on
/// it.
/// </summary>
public record CreateCovergePlanPriceList(Guid PriceListId, decimal CoveragePercentage, decimal DiscountPercentage);
