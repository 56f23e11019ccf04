/*
 * Carries one additional info field of a patient out to callers. It holds the entered value plus
 * the type's name, optional validation regex and obligatoriness, copied from the type. The
 * constructor sets all six properties, and AdditionalInfoValue may be null when nothing was
 * entered.
 */
using gardenor.lims.adminpanel.Enums;

namespace gardenor.lims.adminpanel.Patient;

public class PatientAdditionalInfoDto
{
    public Guid PatientId { get; set; }

    public Guid AdditionalInfoTypeId { get; set; }

    public string AdditionalInfoTypeName { get; set; }

    public string? AdditionalInfoValue { get; set; }

    public string? ValidationRegex { get; set; }

    public ObligatorinessEnum Obligatoriness { get; set; }

    public PatientAdditionalInfoDto(Guid patientId, Guid additionalInfoTypeId, string additionalInfoTypeName, string? additionalInfoValue,
        string? validationRegex, ObligatorinessEnum obligatoriness)
    {
        PatientId = patientId;
        AdditionalInfoTypeId = additionalInfoTypeId;
        AdditionalInfoTypeName = additionalInfoTypeName;
        AdditionalInfoValue = additionalInfoValue;
        ValidationRegex = validationRegex;
        Obligatoriness = obligatoriness;
    }
}
