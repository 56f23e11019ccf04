namespace gardenor.lims.adminpanel.CoveragePlan;

/// <summary>
/// A coverage plan's name and its price lists. A locked plan (LockSynchronization) keeps its prices
/// when its price lists change; a complementary list needs a parent one, a last complementary one
/// both.
/// </summary>
public abstract class CreateUpdateCoveragePlanDto
{
    public string? Code { get; set; }

    public string Name { get; set; }

    public bool LockSynchronization { get; set; }

    public CreateCovergePlanPriceList? ParentCoveragePlan { get; set; }

    public CreateCovergePlanPriceList? ComplementaryCoveragePlan { get; set; }

    public CreateCovergePlanPriceList? LastComplementaryCoveragePlan { get; set; }
}
