namespace gardenor.lims.adminpanel.Organization;

/// <summary>
/// The region an organization is in, with copies of the region, city, state and country names.
/// </summary>
public record OrganizationAddressValueObject(Guid RegionId, string RegionName, string CityName, string StateName, string CountryName);
