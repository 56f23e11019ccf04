/*
 * Copies a specialty entity's id, tenant, name and entity version into a SpecialtyEto, new or
 * existing, and is registered as a transient ABP object mapper.
 */
using gardenor.lims.adminpanel.Specialty;
using Volo.Abp.DependencyInjection;
using Volo.Abp.ObjectMapping;

namespace gardenor.lims.adminpanel.EntitySynchronizerMappers;

public class SpecialtyEntity__SpecialtyEtoMapping(): IObjectMapper<SpecialtyEntity, SpecialtyEto>,ITransientDependency
{
    public SpecialtyEto Map(SpecialtyEntity source)
    {
        return new SpecialtyEto
        {
            Id = source.Id,
            TenantId = source.TenantId,
            Name = source.Name,
            EntityVersion = source.EntityVersion
        };
    }

    /// <summary>
    /// Writes the same four fields onto the given destination and returns that same instance.
    /// </summary>
    public SpecialtyEto Map(SpecialtyEntity source, SpecialtyEto destination)
    {
        destination.Id = source.Id;
        destination.TenantId = source.TenantId;
        destination.Name = source.Name;
        destination.EntityVersion = source.EntityVersion;
        return destination;
    }
}
