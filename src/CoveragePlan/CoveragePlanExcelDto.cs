namespace gardenor.lims.adminpanel.CoveragePlan;

/// <summary>
/// A priced service of a locked coverage plan as a row of its Excel sheet; the upload reads the
/// columns by these property names, and ServiceName must stay the fourth.
/// </summary>
public class CoveragePlanExcelDto
{
    public string InsuranceProviderName { get; set; }

    public string CoveragePlanName { get; set; }

    public decimal CoveragePercentage { get; set; }

    public string ServiceName { get; set; }

    public decimal PatientPrice { get; set; }

    public decimal CoveragePrice { get; set; }

    public string ServiceHISCode { get; set; }

    public CoveragePlanExcelDto(string insuranceProviderName, string coveragePlanName, decimal coveragePercentage,
        string serviceName, decimal patientPrice, decimal coveragePrice, string serviceHISCode)
    {
        InsuranceProviderName = insuranceProviderName;
        CoveragePlanName = coveragePlanName;
        CoveragePercentage = coveragePercentage;
        ServiceName = serviceName;
        PatientPrice = patientPrice;
        CoveragePrice = coveragePrice;
        ServiceHISCode = serviceHISCode;
    }
}
