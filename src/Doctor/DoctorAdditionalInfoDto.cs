/*
 * Read-side copy of one additional info field of a doctor: which type it belongs to, that type's
 * name, validation pattern and obligatoriness, and the value entered for the doctor.
 */
using gardenor.lims.adminpanel.Enums;

namespace gardenor.lims.adminpanel.Doctor;

public class DoctorAdditionalInfoDto
{
    public Guid DoctorId { get; set; }

    public Guid AdditionalInfoTypeId { get; set; }

    public string AdditionalInfoTypeName { get; set; }

    public string? AdditionalInfoValue { get; set; }

    public string? ValidationRegex { get; set; }

    public ObligatorinessEnum Obligatoriness { get; set; }

    /// <summary>
    /// Takes its values in the same order as DoctorAdditionalInfoValueObject's parameters, so a
    /// value object maps over position by position.
    /// </summary>
    public DoctorAdditionalInfoDto(Guid doctorId, Guid additionalInfoTypeId, string additionalInfoTypeName, string? additionalInfoValue,
        string? validationRegex, ObligatorinessEnum obligatoriness)
    {
        DoctorId = doctorId;
        AdditionalInfoTypeId = additionalInfoTypeId;
        AdditionalInfoTypeName = additionalInfoTypeName;
        AdditionalInfoValue = additionalInfoValue;
        ValidationRegex = validationRegex;
        Obligatoriness = obligatoriness;
    }
}
