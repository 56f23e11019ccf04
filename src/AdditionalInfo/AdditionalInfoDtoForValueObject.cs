using gardenor.lims.adminpanel.Enums;

namespace gardenor.lims.adminpanel.AdditionalInfo;

/// <summary>
/// One additional info field as the records that keep their fields with them send and return it.
/// </summary>
public class AdditionalInfoDtoForValueObject
{
    public Guid AdditionalInfoTypeId { get; set; }

    public string AdditionalInfoTypeName { get; set; }

    public string? AdditionalInfoValue { get; set; }

    public string? ValidationRegex { get; set; }

    public ObligatorinessEnum Obligatoriness { get; set; }

    public AdditionalInfoDtoForValueObject()
    {
    }

    public AdditionalInfoDtoForValueObject(Guid additionalInfoTypeId, string additionalInfoTypeName, string? additionalInfoValue,
        string? validationRegex, ObligatorinessEnum obligatoriness)
    {
        AdditionalInfoTypeId = additionalInfoTypeId;
        AdditionalInfoTypeName = additionalInfoTypeName;
        AdditionalInfoValue = additionalInfoValue;
        ValidationRegex = validationRegex;
        Obligatoriness = obligatoriness;
    }
}
