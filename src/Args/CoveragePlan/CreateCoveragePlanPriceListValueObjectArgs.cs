/*
 * Identifies a price list by id, code and name, and carries a discount percentage and a coverage
 * percentage with it.
 */
namespace gardenor.lims.adminpanel.Args.CoveragePlan;

public class CreateCoveragePlanPriceListValueObjectArgs
{
    public Guid PriceListId { get; set; }

    public string PriceListCode { get; set; }

    public string PriceListName { get; set; }

    public decimal DiscountPercentage { get; set; }

    public decimal CoveragePercentage { get; set; }
}
