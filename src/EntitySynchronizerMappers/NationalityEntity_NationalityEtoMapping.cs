/*
 * Copies a nationality entity's id, tenant, name and version into a nationality transfer object,
 * either new or by overwriting and returning a given one. Unlike the other mappers, this class is
 * internal.
 */
using gardenor.lims.adminpanel.Nationality;
using Volo.Abp.DependencyInjection;
using Volo.Abp.ObjectMapping;

namespace gardenor.lims.adminpanel.EntitySynchronizerMappers;

internal class NationalityEntity_NationalityEtoMapping : IObjectMapper<NationalityEntity, NationalityEto>, ITransientDependency
{

    public NationalityEto Map(NationalityEntity source)
    {
        return new NationalityEto()
        {
            Id = source.Id,
            TenantId = source.TenantId,
            Name = source.Name,
            EntityVersion = source.EntityVersion
        };
    }

    /// <summary>
    /// All four fields are reassigned from the source.
    /// </summary>
    public NationalityEto Map(NationalityEntity source, NationalityEto destination)
    {
        destination.Id = source.Id;
        destination.TenantId = source.TenantId;
        destination.Name = source.Name;
        destination.EntityVersion= source.EntityVersion;
        return destination;
    }
}
