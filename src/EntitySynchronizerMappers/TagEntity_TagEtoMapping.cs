/*
 * Copies a tag entity's id, tenant, name and entity version into a TagEto, either as a new
 * instance or onto an existing one, and is registered as a transient ABP object mapper.
 */
using gardenor.lims.adminpanel.Tag;
using Volo.Abp.DependencyInjection;
using Volo.Abp.ObjectMapping;

namespace gardenor.lims.adminpanel.EntitySynchronizerMappers;

public class TagEntity_TagEtoMapping : IObjectMapper<TagEntity, TagEto>,ITransientDependency
{
    public TagEto Map(TagEntity source)
    {
        return new TagEto
        {
            Id = source.Id,
            TenantId = source.TenantId,
            Name = source.Name,
            EntityVersion = source.EntityVersion
        };
    }

    /// <summary>
    /// Overwrites the given destination in place and returns it.
    /// </summary>
    public TagEto Map(TagEntity source, TagEto destination)
    {
        destination.Id = source.Id;
        destination.TenantId = source.TenantId;
        destination.Name = source.Name;
        destination.EntityVersion = source.EntityVersion;
        return destination;
    }
}
