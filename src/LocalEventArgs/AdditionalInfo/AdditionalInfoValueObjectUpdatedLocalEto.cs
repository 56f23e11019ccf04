namespace gardenor.lims.adminpanel.LocalEventArgs.AdditionalInfo;

/// <summary>
/// The full new set of a record's additional info fields: (type id, value) pairs.
/// </summary>
public class AdditionalInfoValueObjectUpdatedLocalEto
{
    public Guid TenantId { get; set; }

    public Guid EntityId { get; set; }

    public string EntityType { get; set; }

    public List<(Guid, string)> AdditionalInfo { get; set; }
}
