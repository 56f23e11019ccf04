/*
 * Carries one additional info field of a staff user out of the service, with the same six values
 * in the same order as GlabUserAdditionalInfoValueObject, so the type's name, pattern and
 * obligatoriness come with the value.
 */
using gardenor.lims.adminpanel.Enums;

namespace gardenor.lims.adminpanel.GlabUser.Dtos;

public class GlabUserAdditionalInfoDto
{
    public Guid GlabUserId { get; set; }

    public Guid AdditionalInfoTypeId { get; set; }

    public string AdditionalInfoTypeName { get; set; }

    public string? AdditionalInfoValue { get; set; }

    public string? ValidationRegex { get; set; }

    public ObligatorinessEnum Obligatoriness { get; set; }

    /// <summary>
    /// Takes the values in declaration order; nothing is checked or changed.
    /// </summary>
    public GlabUserAdditionalInfoDto(Guid glabUserId, Guid additionalInfoTypeId, string additionalInfoTypeName, string? additionalInfoValue,
        string? validationRegex, ObligatorinessEnum obligatoriness)
    {
        GlabUserId = glabUserId;
        AdditionalInfoTypeId = additionalInfoTypeId;
        AdditionalInfoTypeName = additionalInfoTypeName;
        AdditionalInfoValue = additionalInfoValue;
        ValidationRegex = validationRegex;
        Obligatoriness = obligatoriness;
    }
}
