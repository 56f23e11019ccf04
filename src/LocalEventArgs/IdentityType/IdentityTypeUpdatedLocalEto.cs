/*
 * An identity type's new name, keyed by its id within the tenant.
 */
namespace gardenor.lims.adminpanel.LocalEventArgs.IdentityType;

public class IdentityTypeUpdatedLocalEto
{
    public Guid TenantId { get; set; }

    public Guid IdentityTypeId { get; set; }

    public string IdentityTypeName { get; set; }
}
