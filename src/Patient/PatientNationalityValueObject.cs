namespace gardenor.lims.adminpanel.Patient;

/// <summary>
/// A patient's nationality, with a copy of its name.
/// </summary>
public record PatientNationalityValueObject(Guid NationalityId, string NationalityName);
