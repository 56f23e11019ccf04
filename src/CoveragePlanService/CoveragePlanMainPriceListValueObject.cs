namespace gardenor.lims.adminpanel.CoveragePlanService;

/// <summary>
/// The main price list a coverage plan price came from, with the plan's discount on it and the plan's
/// coverage percentage.
/// </summary>
public record CoveragePlanMainPriceListValueObject(Guid Id, string Code, string Name, decimal DiscountPercentage, decimal CoveragePercentage);
