namespace gardenor.lims.adminpanel.Branch;

/// <summary>
/// The region a branch is in, with copies of the region, city, state and country names.
/// </summary>
public record BranchRegionValueObject(Guid RegionId, string RegionName, string CityName, string StateName, string CountryName);
