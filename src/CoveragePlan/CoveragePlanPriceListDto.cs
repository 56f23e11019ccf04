/*
 * Carries one of a plan's price lists, with the plan's discount on its prices and the plan's
 * coverage percentage. The constructor copies its five arguments in parameter order.
 */
namespace gardenor.lims.adminpanel.CoveragePlan;

public class CoveragePlanPriceListDto
{
    public Guid PriceListId { get; set; }

    public string PriceListCode { get; set; }

    public string PriceListName { get; set; }

    /// <summary>
    /// The two percentages are those of the plan, not of the price list itself.
    /// </summary>
    public decimal DiscountPercentage { get; set; }

    public decimal CoveragePercentage { get; set; }

    public CoveragePlanPriceListDto(Guid priceListId, string priceListCode, string priceListName, decimal discountPercentage,
        decimal coveragePercentage)
    {
        PriceListId = priceListId;
        PriceListCode = priceListCode;
        PriceListName = priceListName;
        DiscountPercentage = discountPercentage;
        CoveragePercentage = coveragePercentage;
    }
}
