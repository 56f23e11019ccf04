namespace gardenor.lims.adminpanel.Branch;

/// <summary>
/// The counts of one push of branches to GLAB.
/// </summary>
public class BranchSyncSummaryDto
{
    public int AdminPanelBranchCount { get; set; }

    public int GlabBranchCount { get; set; }

    public int SyncedCount { get; set; }

    public int FailedCount { get; set; }
}
