/*
 * Read model of one additional info field: its value, the kind code and id of the record that owns
 * it, and a flat copy of the field's type (id, name, pattern, obligatoriness).
 */
using gardenor.lims.adminpanel.Enums;

namespace gardenor.lims.adminpanel.AdditionalInfo;

public class AdditionalInfoDto : EntityDto<Guid>
{
    public string? AdditionalInfoValue { get; set; }

    public string EntityType { get; set; }

    public Guid EntityTypeId { get; set; }

    public Guid AdditionalInfoTypeId { get; set; }

    public string AdditionalInfoTypeName { get; set; }

    public string? ValidationRegex { get; set; }

    public ObligatorinessEnum Obligatoriness { get; set; }

    /// <summary>
    /// Sets every property, including Id inherited from EntityDto. The value and the pattern pass
    /// through as given, null included.
    /// </summary>
    public AdditionalInfoDto(Guid id, string? additionalInfoValue, string entityType, Guid entityTypeId,
        Guid additionalInfoTypeId, string additionalInfoTypeName, string? validationRegex, ObligatorinessEnum obligatoriness)
    {
        Id = id;
        AdditionalInfoValue = additionalInfoValue;
        EntityType = entityType;
        EntityTypeId = entityTypeId;
        AdditionalInfoTypeId = additionalInfoTypeId;
        AdditionalInfoTypeName = additionalInfoTypeName;
        ValidationRegex = validationRegex;
        Obligatoriness = obligatoriness;
    }
}
