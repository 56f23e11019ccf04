using gardenor.lims.adminpanel.Enums;

namespace gardenor.lims.adminpanel.LocalEventArgs.AdditionalInfo;

/// <summary>
/// An additional info field whose type changed; EntityId and EntityType name the record that owns
/// it.
/// </summary>
public class AdditionalInfoUpdatedLocalEto
{
    public Guid TenantId { get; set; }

    public Guid EntityId { get; set; }

    public string EntityType { get; set; }

    public Guid AdditionalInfoTypeId { get; set; }

    public string Name { get; set; }

    public string? ValidationRegex { get; set; }

    public ObligatorinessEnum Obligatoriness { get; set; }
}
