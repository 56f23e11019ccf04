namespace gardenor.lims.adminpanel.CoveragePlanService;

/// <summary>
/// A service's price on a coverage plan, split into the part the plan covers and the part the patient
/// pays.
/// </summary>
public class CreateUpdateCoveragePlanServiceDto
{
    public Guid CoveragePlanId { get; set; }

    public Guid ServiceId { get; set; }

    public decimal ServicePrice { get; set; }

    public decimal InsuranceCoveragePrice { get; set; }

    public decimal InsuranceCoveragePercentage { get; set; }

    public decimal PatientPrice { get; set; }

    public decimal PatientPercentage { get; set; }

    public decimal RefundablePercentage { get; set; }

    public bool Taxable { get; set; }

    public bool Discountable { get; set; }

    public bool PreAuthorization { get; set; }

    public bool Refundable { get; set; }

    public bool IsPrintable { get; set; }

    public bool IsProfile { get; set; }

    public bool IsActive { get; set; }
}
