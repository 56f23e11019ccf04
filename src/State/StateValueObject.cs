namespace gardenor.lims.adminpanel.State;

/// <summary>
/// The state a city or region belongs to, with a copy of its name.
/// </summary>
public record StateValueObject(Guid StateId, string StateName);
