namespace gardenor.lims.adminpanel.Branch;

/// <summary>
/// A branch as its entity change events carry it to other services.
/// </summary>
public class BranchEto
{
    public Guid Id { get; set; }

    public Guid? TenantId { get; set; }

    public string Name { get; set; }

    public string BranchCode { get; set; }

    public bool ActiveStatus { get; set; }

    public List<BranchHISLocationEto> BranchHISLocations { get; set; }

    public int EntityVersion { get; set; }
}
