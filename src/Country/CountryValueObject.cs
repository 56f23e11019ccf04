namespace gardenor.lims.adminpanel.Country;

/// <summary>
/// The country a state, city or region belongs to, with a copy of its name.
/// </summary>
public record CountryValueObject(Guid CountryId, string CountryName);
