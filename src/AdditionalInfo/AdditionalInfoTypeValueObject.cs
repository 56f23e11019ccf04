using gardenor.lims.adminpanel.Enums;

namespace gardenor.lims.adminpanel.AdditionalInfo;

/// <summary>
/// The type of an additional info field, with copies of its name and pattern and its obligatoriness
/// for the kind of record that owns the field.
/// </summary>
public record AdditionalInfoTypeValueObject(
    Guid AdditionalInfoTypeId,
    string AdditionalInfoTypeName,
    string? ValidationRegex,
    ObligatorinessEnum Obligatoriness);
