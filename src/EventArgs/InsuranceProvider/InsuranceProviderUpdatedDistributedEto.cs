namespace gardenor.lims.adminpanel.EventArgs.InsuranceProvider;

/// <summary>
/// An insurance company updated in GLAB, as GLAB sync sends it. Unset contract dates are
/// DateTime.MinValue.
/// </summary>
public class InsuranceProviderUpdatedDistributedEto
{
    public string TenantName { get; set; }

    public string Code { get; set; }

    public string Name { get; set; }

    public bool IsActive { get; set; }

    public bool AutoRenewal { get; set; }

    public string? PortalLoginPassword { get; set; }

    public DateTime ContractStartDate { get; set; }

    public DateTime ContractExpireDate { get; set; }

    public decimal MaximumCoverageLimitPatientPerMonth { get; set; }

    public decimal MaximumCoverageLimitPerRequest { get; set; }

    public int MaximumServicesNumber { get; set; }

    public int MaximumRequestLimitPerPatient { get; set; }

    public byte VisitMinimumPaidPercentage { get; set; }
}
