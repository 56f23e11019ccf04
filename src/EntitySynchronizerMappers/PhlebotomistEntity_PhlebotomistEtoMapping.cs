/*
 * Copies a phlebotomist entity's identity, tenant, name, linked user and entity version into a
 * PhlebotomistEto, either into a new instance or onto an existing one, and is registered as a
 * transient ABP object mapper for that pair.
 */
using gardenor.lims.adminpanel.Phlebotomist;
using Volo.Abp.DependencyInjection;
using Volo.Abp.ObjectMapping;

namespace gardenor.lims.adminpanel.EntitySynchronizerMappers;

public class PhlebotomistEntity_PhlebotomistEtoMapping : IObjectMapper<PhlebotomistEntity, PhlebotomistEto>,
    ITransientDependency
{
    public PhlebotomistEto Map(PhlebotomistEntity source)
    {
        return new PhlebotomistEto
        {
            Id = source.Id,
            TenantId = source.TenantId,
            Name = source.Name,
            UserId = source.UserId,
            EntityVersion = source.EntityVersion
        };
    }

    /// <summary>
    /// Overwrites the given destination in place and returns it, so the caller's instance and the
    /// returned one are the same object.
    /// </summary>
    public PhlebotomistEto Map(PhlebotomistEntity source, PhlebotomistEto destination)
    {
        destination.Id = source.Id;
        destination.TenantId = source.TenantId;
        destination.Name = source.Name;
        destination.UserId = source.UserId;
        destination.EntityVersion = source.EntityVersion;
        return destination;
    }
}
