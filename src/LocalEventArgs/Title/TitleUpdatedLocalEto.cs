/*
 * A title's new name, keyed by title id within its tenant.
 */
namespace gardenor.lims.adminpanel.LocalEventArgs.Title;

public class TitleUpdatedLocalEto
{
    public Guid TenantId { get; set; }

    public Guid TitleId { get; set; }

    public string TitleName { get; set; }
}
