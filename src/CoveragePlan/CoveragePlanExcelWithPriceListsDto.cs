/*
 * Holds one priced service of a coverage plan with the main price list it was priced from, shaped
 * as one spreadsheet row. Type says which of the plan's price lists the row belongs to. The
 * constructor copies each of its ten arguments into the property of the same name, in the order of
 * the parameter list.
 */
using gardenor.lims.adminpanel.Enums;

namespace gardenor.lims.adminpanel.CoveragePlan;

/// <summary>
/// A priced service of a coverage plan with the price list it came from, as a row of the sheet of
/// that list (Type).
/// </summary>
public class CoveragePlanExcelWithPriceListsDto
{
    public string InsuranceProviderName { get; set; }

    public string CoveragePlanName { get; set; }

    public decimal CoveragePercentage { get; set; }

    public string PriceListName { get; set; }

    /// <summary>
    /// The plan's discount percentage on PriceListName, carried beside the plan's own
    /// CoveragePercentage.
    /// </summary>
    public decimal DiscountPercentage { get; set; }

    public string ServiceName { get; set; }

    public decimal PatientPrice { get; set; }

    public decimal CoveragePrice { get; set; }

    public string ServiceHISCode { get; set; }

    /// <summary>
    /// Chooses the sheet the row goes on, using the CoveragePlanMainPriceListTypeEnum values.
    /// </summary>
    public CoveragePlanMainPriceListTypeEnum Type { get; set; }

    public CoveragePlanExcelWithPriceListsDto(string insuranceProviderName, string coveragePlanName, decimal coveragePercentage,
        string priceListName, decimal discountPercentage, string serviceName, decimal patientPrice, decimal coveragePrice,
        string serviceHISCode, CoveragePlanMainPriceListTypeEnum type)
    {
        InsuranceProviderName = insuranceProviderName;
        CoveragePlanName = coveragePlanName;
        CoveragePercentage = coveragePercentage;
        PriceListName = priceListName;
        DiscountPercentage = discountPercentage;
        ServiceName = serviceName;
        PatientPrice = patientPrice;
        CoveragePrice = coveragePrice;
        ServiceHISCode = serviceHISCode;
        Type = type;
    }
}
