/*
 * Copies an organization entity's id, tenant, name and version into an organization transfer
 * object, either newly built or by overwriting a given one.
 */
using gardenor.lims.adminpanel.Organization;
using Volo.Abp.DependencyInjection;
using Volo.Abp.ObjectMapping;

namespace gardenor.lims.adminpanel.EntitySynchronizerMappers;

public class OrganizationEntity_OrganizationEtoMapping : IObjectMapper<OrganizationEntity, OrganizationEto>, ITransientDependency
{

    public OrganizationEto Map(OrganizationEntity source)
    {
        return new OrganizationEto
        {
            Id = source.Id,
            TenantId = source.TenantId,
            Name = source.Name,
            EntityVersion = source.EntityVersion,
        };
    }

    /// <summary>
    /// Writes all four fields and returns the same destination instance, so the caller's reference
    /// is updated in place.
    /// </summary>
    public OrganizationEto Map(OrganizationEntity source, OrganizationEto destination)
    {
        destination.Id = source.Id;
        destination.TenantId = source.TenantId;
        destination.Name = source.Name; 
        destination.EntityVersion = source.EntityVersion;
        return destination;
    }
}
