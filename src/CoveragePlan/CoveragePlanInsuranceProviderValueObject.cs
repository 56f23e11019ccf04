namespace gardenor.lims.adminpanel.CoveragePlan;

/// <summary>
/// The insurance provider of a coverage plan, with a copy of its code and name.
/// </summary>
public record CoveragePlanInsuranceProviderValueObject(Guid InsuranceProviderId, string InsuranceProviderCode, string InsuranceProviderName);
