/*
 * Copies an identity type entity's id, tenant, name and version into an identity type transfer
 * object, either new or by overwriting and returning a given one.
 */
using gardenor.lims.adminpanel.IdentityType;
using Volo.Abp.DependencyInjection;
using Volo.Abp.ObjectMapping;

namespace gardenor.lims.adminpanel.EntitySynchronizerMappers;

public class IdentityTypeEntity_IdentityTypeEtoMapping : IObjectMapper<IdentityTypeEntity, IdentityTypeEto>, ITransientDependency
{

    public IdentityTypeEto Map(IdentityTypeEntity source)
    {
        return new IdentityTypeEto()
        {
            Id = source.Id,
            TenantId = source.TenantId,
            Name = source.Name,
            EntityVersion= source.EntityVersion
        };
    }

    /// <summary>
    /// All four fields are reassigned, so the result depends only on the source.
    /// </summary>
    public IdentityTypeEto Map(IdentityTypeEntity source, IdentityTypeEto destination)
    {
        destination.Id = source.Id;
        destination.TenantId = source.TenantId;
        destination.Name = source.Name;
        destination.EntityVersion = source.EntityVersion;
        return destination;
    }
}
