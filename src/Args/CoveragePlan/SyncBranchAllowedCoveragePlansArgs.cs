namespace gardenor.lims.adminpanel.Args.CoveragePlan;

/// <summary>
/// A branch and the coverage plans that allow it; the other plans stop allowing it.
/// </summary>
public class SyncBranchAllowedCoveragePlansArgs
{
    public Guid BranchId { get; set; }

    public string BranchCode { get; set; }

    public string BranchName { get; set; }

    public bool BranchActive { get; set; }

    public List<Guid> CoveragePlanIds { get; set; }
}
