/*
 * Sent after a delete; a provider without a tenant sends Guid.Empty.
 */
namespace gardenor.lims.adminpanel.LocalEventArgs.InsuranceProvider;

public class InsuranceProviderDeletedEto
{
    public Guid TenantId { get; set; }

    public Guid InsuranceProviderId { get; set; }
}
