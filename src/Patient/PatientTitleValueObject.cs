namespace gardenor.lims.adminpanel.Patient;

/// <summary>
/// A patient's title, with a copy of its name.
/// </summary>
public record PatientTitleValueObject(Guid TitleId, string TitleName);
