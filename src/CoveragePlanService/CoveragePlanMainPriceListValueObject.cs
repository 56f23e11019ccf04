namespace gardenor.lims.adminpanel.CoveragePlanService;

/// <summary>
/// The main price list a coverage plan price came from, with the plan's discount on it and the plan's
/// coverage percentage, which a plan update changes in place.
/// </summary>
public record CoveragePlanMainPriceListValueObject(Guid Id, string Code, string Name, decimal DiscountPercentage, decimal CoveragePercentage)
{
    public decimal DiscountPercentage { get; private set; } = DiscountPercentage;

    public decimal CoveragePercentage { get; private set; } = CoveragePercentage;

    public void SetDiscountPercentage(decimal discountPercentage) => DiscountPercentage = discountPercentage;

    public void SetCoveragePercentage(decimal coveragePercentage) => CoveragePercentage = coveragePercentage;
}
