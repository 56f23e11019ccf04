namespace gardenor.lims.adminpanel.Service;

/// <summary>
/// A service that a profile is made of, with a copy of its name.
/// </summary>
public record ServiceChildServiceValueObject(Guid ServiceId, string ServiceName);
