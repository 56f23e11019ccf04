/*
 * A main price list's id, code and name, with discount and coverage percentages, as a coverage
 * plan service entry refers to it.
 */
namespace gardenor.lims.adminpanel.Args.CoveragePlanService;

public class CoveragePlanMainPriceListValueObjectArgs
{
    public Guid Id { get; set; }

    public string Code { get; set; }

    public string Name { get; set; }

    public decimal DiscountPercentage { get; set; }

    public decimal CoveragePercentage { get; set; }
}
