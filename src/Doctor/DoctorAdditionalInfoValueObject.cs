using gardenor.lims.adminpanel.Enums;

namespace gardenor.lims.adminpanel.Doctor;

/// <summary>
/// An additional info field of a doctor, with copies of its type's name, rule and obligatoriness.
/// </summary>
public record DoctorAdditionalInfoValueObject(Guid DoctorId, Guid AdditionalInfoTypeId, string AdditionalInfoTypeName,
    string? AdditionalInfoValue, string? ValidationRegex, ObligatorinessEnum Obligatoriness);
