namespace gardenor.lims.adminpanel.Branch;

/// <summary>
/// A branch's default insurance provider, with a copy of its name.
/// </summary>
public record BrancheDefaultInsuranceProviderValueObject(Guid InsuranceProviderId, string? InsuranceProviderName);
