namespace gardenor.lims.adminpanel.LocalEventArgs.Branch;

/// <summary>
/// A branch's new code, name and active status, for the copies in the coverage plans allowed at it.
/// </summary>
public class BranchUpdatedLocalEto
{
    public Guid TenantId { get; set; }

    public Guid BranchId { get; set; }

    public string BranchCode { get; set; }

    public string BranchName { get; set; }

    public bool ActiveStatus { get; set; }
}
