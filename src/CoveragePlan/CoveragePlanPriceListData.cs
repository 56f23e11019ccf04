/*
 * Holds the inputs for a coverage plan price list: up to three optional plan arguments (parent,
 * complementary and last complementary) and a list of service entities that starts empty rather
 * than null.
 */
using gardenor.lims.adminpanel.Args.CoveragePlan;
using gardenor.lims.adminpanel.CoveragePlanService;
using System.Collections.Generic;

namespace gardenor.lims.adminpanel.CoveragePlan;
public sealed class CoveragePlanPriceListData
{
    public CreateCoveragePlanPriceListValueObjectArgs? ParentCoveragePlan { get; set; }
    public CreateCoveragePlanPriceListValueObjectArgs? ComplementaryCoveragePlan { get; set; }
    public CreateCoveragePlanPriceListValueObjectArgs? LastComplementaryCoveragePlan { get; set; }
    public List<CoveragePlanServiceEntity> ServiceList { get; set; } = new List<CoveragePlanServiceEntity>();
}
