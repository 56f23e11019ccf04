using gardenor.lims.adminpanel.Enums;

namespace gardenor.lims.adminpanel.AdditionalInfo;

/// <summary>
/// An additional info field as its entity change events carry it to other services.
/// </summary>
public class AdditionalInfoEto
{
    public Guid Id { get; set; }

    public Guid? TenantId { get; set; }

    public string? AdditionalInfoValue { get; set; }

    public string EntityType { get; set; }

    public Guid EntityTypeId { get; set; }

    public Guid AdditionalInfoTypeId { get; set; }

    public string AdditionalInfoTypeName { get; set; }

    public string? ValidationRegex { get; set; }

    public ObligatorinessEnum Obligatoriness { get; set; }

    public int EntityVersion { get; set; }
}
