namespace gardenor.lims.adminpanel.Enums;

/// <summary>
/// The default patient search of the registration screen; this service only stores and parses the
/// value.
/// </summary>
public enum PatientSearchCriteria
{
}
