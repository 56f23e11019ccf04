/*
 * Values for AdditionalInfoEntity.Create. The entity packs the type's id, name, pattern and
 * obligatoriness into its type value object and keeps the rest as its own properties.
 */
using gardenor.lims.adminpanel.Enums;

namespace gardenor.lims.adminpanel.Args.AdditionalInfo;

public class CreateAdditionalInfoArgs
{
    // Empty lets the store generate the id.
    public Guid Id { get; set; }

    public string? AdditionalInfoValue { get; set; }

    public string EntityType { get; set; }

    public Guid EntityTypeId { get; set; }

    public Guid AdditionalInfoTypeId { get; set; }

    public string AdditionalInfoTypeName { get; set; }

    public string? ValidationRegex { get; set; }

    public ObligatorinessEnum Obligatoriness { get; set; }
}
