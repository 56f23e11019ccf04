/*
 * Flattens a region entity and its country, state and city value objects into a RegionEto, either
 * as a new instance or onto an existing one, for use by the ABP object mapper as a transient
 * dependency.
 */
using gardenor.lims.adminpanel.Region;
using Volo.Abp.DependencyInjection;
using Volo.Abp.ObjectMapping;

namespace gardenor.lims.adminpanel.EntitySynchronizerMappers;

public class RegionEntity_RegionEtoMapping : IObjectMapper<RegionEntity, RegionEto>, ITransientDependency
{
    /// <summary>
    /// Country, State and City are read without null checks, so each must be set or mapping throws
    /// a NullReferenceException. The entity's RegionName becomes the transfer object's Name.
    /// </summary>
    public RegionEto Map(RegionEntity source)
    {
        return new RegionEto
        {
            Id = source.Id,
            TenantId = source.TenantId,
            Name = source.RegionName,
            CountryId = source.Country.CountryId,
            CountryName = source.Country.CountryName,
            StateId = source.State.StateId,
            StateName = source.State.StateName,
            CityId = source.City.CityId,
            CityName = source.City.CityName,
            EntityVersion = source.EntityVersion
        };
    }

    /// <summary>
    /// Writes the same field set as the creating overload onto the given destination, then returns
    /// that destination.
    /// </summary>
    public RegionEto Map(RegionEntity source, RegionEto destination)
    {
        destination.Id = source.Id;
        destination.TenantId = source.TenantId;
        destination.Name = source.RegionName;
        destination.CountryId = source.Country.CountryId;
        destination.CountryName = source.Country.CountryName;
        destination.StateId = source.State.StateId;
        destination.StateName = source.State.StateName;
        destination.CityId = source.City.CityId;
        destination.CityName = source.City.CityName;
        destination.EntityVersion = source.EntityVersion;
        return destination;
    }
}
