/*
 * Creates one service entry in a coverage plan. It carries references to the plan and the service,
 * an optional main price list, and that entry's prices, percentages and flags.
 */
namespace gardenor.lims.adminpanel.Args.CoveragePlanService;

public class CreateCoveragePlanServiceArgs
{
    public Guid Id { get; set; }

    public CreateUpdateCoveragePlanValueObjectArgs CoveragePlan { get; set; }

    public CreateUpdateCoveragePlanServiceValueObjectArgs Service { get; set; }

    /// <summary>
    /// Nullable, so an entry can be created with no main price list.
    /// </summary>
    public CoveragePlanMainPriceListValueObjectArgs? MainPriceList { get; set; }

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
}
