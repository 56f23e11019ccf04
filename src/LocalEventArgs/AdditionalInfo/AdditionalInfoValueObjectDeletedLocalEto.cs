namespace gardenor.lims.adminpanel.LocalEventArgs.AdditionalInfo;

/// <summary>
/// A record whose additional info fields are all removed.
/// </summary>
public class AdditionalInfoValueObjectDeletedLocalEto
{
    public Guid TenantId { get; set; }

    public Guid EntityId { get; set; }
}
