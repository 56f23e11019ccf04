/*
 * Names one deleted identity type by its id within its tenant.
 */
namespace gardenor.lims.adminpanel.LocalEventArgs.IdentityType;

public class IdentityTypeDeletedLocalEto
{
    public Guid TenantId { get; set; }

    public Guid IdentityTypeId { get; set; }
}
