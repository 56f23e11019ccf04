namespace gardenor.lims.adminpanel.InsuranceProvider;

/// <summary>
/// The region an insurance provider is in, with copies of the region, city, state and country names.
/// </summary>
public record InsuranceProviderAddressValueObject(Guid RegionId, string RegionName, string CityName, string StateName, string CountryName);
