/*
 * The editable prices, percentages and flags of a coverage plan service. Unlike the creation
 * input, it holds no id and no plan, service or price list reference.
 */
namespace gardenor.lims.adminpanel.Args.CoveragePlanService;

public class UpdateCoveragePlanServiceArgs
{
    public decimal ServicePrice { get; set; }

    public decimal InsuranceCoveragePercentage { get; set; }

    public decimal InsuranceCoveragePrice { get; set; }

    public decimal PatientPrice { get; set; }

    public decimal PatientPercentage { get; set; }

    public decimal RefundablePercentage { get; set; }

    public bool Taxable { get; set; }

    public bool Discountable { get; set; }

    public bool PreAuthorization { get; set; }

    public bool Refundable { get; set; }
}
