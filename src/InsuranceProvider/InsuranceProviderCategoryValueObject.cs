namespace gardenor.lims.adminpanel.InsuranceProvider;

/// <summary>
/// The provider category of an insurance provider, with a copy of its name.
/// </summary>
public record InsuranceProviderCategoryValueObject(Guid ProviderCategoryId, string ProviderCategoryName);
