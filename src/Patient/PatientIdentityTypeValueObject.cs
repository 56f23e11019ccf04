namespace gardenor.lims.adminpanel.Patient;

/// <summary>
/// A patient's identity document: its type, with a copy of the type's name, and its number.
/// </summary>
public record PatientIdentityTypeValueObject(Guid IdentityTypeId, string IdentityTypeName, string? IdentityTypeValue);
