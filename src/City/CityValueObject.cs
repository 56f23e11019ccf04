namespace gardenor.lims.adminpanel.City;

/// <summary>
/// The city a region belongs to, with a copy of its name.
/// </summary>
public record CityValueObject(Guid CityId, string CityName);
