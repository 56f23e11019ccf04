/*
 * A multi-tenant state aggregate holding its name and a value-object copy of its country's id and
 * name. Create builds both, and afterwards the public methods change only the two names.
 */
using gardenor.lims.adminpanel.Country;
using Volo.Abp.Auditing;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace gardenor.lims.adminpanel.State;

public class StateEntity : AggregateRoot<Guid>, IMultiTenant, IHasEntityVersion
{
    public Guid? TenantId { get; private set; }

    public int EntityVersion { get; private set; }

    public string StateName { get; private set; }

    public CountryValueObject Country { get; private set; }

    /// <summary>
    /// Private and empty, so outside code builds a state through Create.
    /// </summary>
    private StateEntity()
    {
    }

    private StateEntity(Guid id, string stateName, CountryValueObject country) : base(id)
    {
        StateName = stateName;
        Country = country;
    }

    public static StateEntity Create(Guid id, string stateName, Guid countryId, string countryName) =>
        new(id, stateName, new CountryValueObject(countryId, countryName));

    public void SetStateName(string stateName) => StateName = stateName;

    /// <summary>
    /// The with expression keeps CountryId, so this renames the copy without moving the state to
    /// another country.
    /// </summary>
    public void SetCountryName(string countryName) => Country = Country with { CountryName = countryName };
}
