/*
 * Names one deleted title by its id within its tenant.
 */
namespace gardenor.lims.adminpanel.LocalEventArgs.Title;

public class TitleDeletedLocalEto
{
    public Guid TenantId { get; set; }

    public Guid TitleId { get; set; }
}
