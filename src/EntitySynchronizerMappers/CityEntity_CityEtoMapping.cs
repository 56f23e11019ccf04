/*
 * Flattens a city entity, with its country and state references, into a city transfer object,
 * either new or by overwriting a given one; both overloads copy the same fields.
 */
using gardenor.lims.adminpanel.City;
using Volo.Abp.DependencyInjection;
using Volo.Abp.ObjectMapping;

namespace gardenor.lims.adminpanel.EntitySynchronizerMappers;

public class CityEntity_CityEtoMapping : IObjectMapper<CityEntity, CityEto>, ITransientDependency
{

    /// <summary>
    /// Country and State must be non-null here and in the update overload, because both are read
    /// without a null check. The entity's CityName becomes the transfer object's Name.
    /// </summary>
    public CityEto Map(CityEntity source)
    {
        return new CityEto()
        {
            Id = source.Id,
            TenantId = source.TenantId,
            Name = source.CityName,
            CountryId = source.Country.CountryId,
            CountryName = source.Country.CountryName,
            StateId = source.State.StateId,
            StateName = source.State.StateName,
            EntityVersion = source.EntityVersion
        };
    }

    public CityEto Map(CityEntity source, CityEto destination)
    {
        destination.Id = source.Id;
        destination.TenantId = source.TenantId;
        destination.Name = source.CityName;
        destination.CountryId = source.Country.CountryId;
        destination.CountryName = source.Country.CountryName;
        destination.StateId = source.State.StateId;
        destination.StateName = source.State.StateName;
        destination.EntityVersion = source.EntityVersion;
        return destination;
    }
}
