namespace gardenor.lims.adminpanel.Branch;

/// <summary>
/// The full new set of coverage plans a branch offers.
/// </summary>
public class UpdateBranchCoveragePlansDto
{
    public Guid BranchId { get; set; }

    public List<Guid> CoveragePlanIds { get; set; } = new();
}
