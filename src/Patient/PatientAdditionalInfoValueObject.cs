using gardenor.lims.adminpanel.Enums;

namespace gardenor.lims.adminpanel.Patient;

/// <summary>
/// An additional info field of a patient, with copies of its type's name, rule and obligatoriness.
/// </summary>
public record PatientAdditionalInfoValueObject(Guid PatientId, Guid AdditionalInfoTypeId, string AdditionalInfoTypeName,
    string? AdditionalInfoValue, string? ValidationRegex, ObligatorinessEnum Obligatoriness);
