namespace gardenor.lims.adminpanel.Args.Branch;

/// <summary>
/// The full new set of coverage plans linked to a branch: plan id and name, insurance provider id
/// and name.
/// </summary>
public class AddCoveragePlansToBranchArgs
{
    public Guid BranchId { get; set; }

    public List<(Guid CoveragePlanId, string CoveragePlanName, Guid InsuranceProviderId, string InsuranceProviderName)> CoveragePlans { get; set; }
}
