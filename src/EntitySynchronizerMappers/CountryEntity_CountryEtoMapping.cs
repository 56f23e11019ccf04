/*
 * Copies a country entity's id, tenant, name and version into a country transfer object, either
 * newly built or an existing one that is overwritten and returned.
 */
using gardenor.lims.adminpanel.Country;
using gardenor.lims.adminpanel.ProviderCategory;
using Volo.Abp.DependencyInjection;
using Volo.Abp.ObjectMapping;

namespace gardenor.lims.adminpanel.EntitySynchronizerMappers;

public class CountryEntity_CountryEtoMapping : IObjectMapper<CountryEntity, CountryEto>, ITransientDependency
{

    public CountryEto Map(CountryEntity source)
    {
        return new CountryEto()
        {
            Id = source.Id,
            TenantId = source.TenantId,
            Name = source.CountryName,
            EntityVersion = source.EntityVersion,
        };
    }

    /// <summary>
    /// Overwrites all four fields, so nothing from the destination's earlier state survives;
    /// CountryName goes into Name.
    /// </summary>
    public CountryEto Map(CountryEntity source, CountryEto destination)
    {
        destination.Id = source.Id;
        destination.TenantId = source.TenantId;
        destination.Name = source.CountryName;
        destination.EntityVersion = source.EntityVersion;
        return destination;
    }

   
}
