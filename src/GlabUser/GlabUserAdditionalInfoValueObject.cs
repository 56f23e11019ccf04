using gardenor.lims.adminpanel.Enums;

namespace gardenor.lims.adminpanel.GlabUser;

/// <summary>
/// One additional info field of a staff user, with a copy of its type's name, pattern and
/// obligatoriness.
/// </summary>
public record GlabUserAdditionalInfoValueObject(Guid GlabUserId, Guid AdditionalInfoTypeId, string AdditionalInfoTypeName,
    string? AdditionalInfoValue, string? ValidationRegex, ObligatorinessEnum Obligatoriness);
