namespace gardenor.lims.adminpanel.LocalEventArgs.AdditionalInfo;

/// <summary>
/// Additional info fields given to a record: (type id, value) pairs.
/// </summary>
public class AdditionalInfoValueObjectAddedLocalEto
{
    public Guid TenantId { get; set; }

    public Guid EntityId { get; set; }

    public string EntityType { get; set; }

    public List<(Guid, string)> AdditionalInfo { get; set; }
}
