/*
 * Flattens a state entity and its country value object into a StateEto, new or existing, and is
 * registered as a transient ABP object mapper. The entity's StateName becomes the transfer
 * object's Name.
 */
using gardenor.lims.adminpanel.State;
using Volo.Abp.DependencyInjection;
using Volo.Abp.ObjectMapping;

namespace gardenor.lims.adminpanel.EntitySynchronizerMappers;

public class StateEntity_StateEtoMapping : IObjectMapper<StateEntity, StateEto>, ITransientDependency
{
    /// <summary>
    /// Country is read without a null check, so it must be set or mapping throws a
    /// NullReferenceException; the same holds for the overwriting overload.
    /// </summary>
    public StateEto Map(StateEntity source)
    {
        return new StateEto
        {
            Id = source.Id,
            TenantId = source.TenantId,
            Name = source.StateName,
            CountryId = source.Country.CountryId,
            CountryName = source.Country.CountryName,
            EntityVersion = source.EntityVersion
        };
    }

    public StateEto Map(StateEntity source, StateEto destination)
    {
        destination.Id = source.Id;
        destination.TenantId = source.TenantId;
        destination.Name = source.StateName;
        destination.CountryId = source.Country.CountryId;
        destination.CountryName = source.Country.CountryName;
        destination.EntityVersion = source.EntityVersion;
        return destination;
    }
}
