namespace gardenor.lims.adminpanel.Args.Branch;

/// <summary>
/// A coverage plan and the branches it is allowed at; the other branches stop linking it.
/// </summary>
public class SyncCoveragePlanBranchesArgs
{
    public Guid CoveragePlanId { get; set; }

    public string CoveragePlanName { get; set; }

    public Guid InsuranceProviderId { get; set; }

    public string InsuranceProviderName { get; set; }

    public List<Guid> BranchIds { get; set; }
}
