namespace gardenor.lims.adminpanel.LocalEventArgs.Shared;

/// <summary>
/// An attachment list changed; the items are file management record ids.
/// </summary>
public class AttachementUpdatedEto
{
    public Guid TenantId { get; set; }

    public List<string> OldAttachementList { get; set; } = new();

    public List<string> NewAttachementList { get; set; } = new();
}
