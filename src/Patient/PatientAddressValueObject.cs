namespace gardenor.lims.adminpanel.Patient;

/// <summary>
/// The region a patient lives in, with copies of the region, city, state and country names.
/// </summary>
public record PatientAddressValueObject(Guid RegionId, string RegionName, string CityName, string StateName, string CountryName);
