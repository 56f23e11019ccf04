namespace gardenor.lims.adminpanel.Doctor;

/// <summary>
/// The region a doctor is in, with copies of the region, city, state and country names.
/// </summary>
public record DoctorAddressValueObject(Guid RegionId, string RegionName, string CityName, string StateName, string CountryName);
