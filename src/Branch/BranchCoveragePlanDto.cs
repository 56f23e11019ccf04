/*
 * Holds the id and optional name of a branch's default coverage plan, both set by the constructor.
 */
namespace gardenor.lims.adminpanel.Branch;

/// <summary>
/// A branch's default coverage plan.
/// </summary>
public class BranchCoveragePlanDto
{
    public Guid CoveragePlanId { get; set; }

    public string? CoveragePlanName { get; set; }

    public BranchCoveragePlanDto(Guid coveragePlanId, string? coveragePlanName)
    {
        CoveragePlanId = coveragePlanId;
        CoveragePlanName = coveragePlanName;
    }
}
