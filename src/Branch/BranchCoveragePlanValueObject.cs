namespace gardenor.lims.adminpanel.Branch;

/// <summary>
/// A coverage plan linked to a branch, with copies of its name and of its insurance provider.
/// </summary>
public record BranchCoveragePlanValueObject(Guid CoveragePlanId, string CoveragePlanName, Guid InsuranceProviderId, string InsuranceProviderName);
