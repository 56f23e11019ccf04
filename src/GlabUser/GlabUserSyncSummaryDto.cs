namespace gardenor.lims.adminpanel.GlabUser;

/// <summary>
/// The counts of one push of staff users to GLAB.
/// </summary>
public class GlabUserSyncSummaryDto
{
    public int AdminPanelUserCount { get; set; }

    public int GlabUserCount { get; set; }

    public int SyncedCount { get; set; }

    public int FailedCount { get; set; }
}
