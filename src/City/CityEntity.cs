/*
 * Tenant-scoped city aggregate that holds its own name and copies of its state's and country's id
 * and name as value objects. It is built only through the static Create, and no member here
 * changes the state or country id. SetStateName and SetCountryName replace the value object
 * through a record with-expression, so the id stays and only the copied name changes.
 */
using gardenor.lims.adminpanel.Country;
using gardenor.lims.adminpanel.State;
using Volo.Abp.Auditing;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace gardenor.lims.adminpanel.City;

public class CityEntity : AggregateRoot<Guid>, IMultiTenant, IHasEntityVersion
{
    public Guid? TenantId { get; private set; }

    public int EntityVersion { get; private set; }

    public string CityName { get; private set; }

    public StateValueObject State { get; private set; }

    public CountryValueObject Country { get; private set; }

    private CityEntity()
    {
    }

    private CityEntity(Guid id, string cityName, StateValueObject state, CountryValueObject country) : base(id)
    {
        CityName = cityName;
        State = state;
        Country = country;
    }

    public static CityEntity Create(Guid id, string cityName, Guid stateId, string stateName, Guid countryId, string countryName) =>
        new(id, cityName, new StateValueObject(stateId, stateName), new CountryValueObject(countryId, countryName));

    public void SetCityName(string cityName) => CityName = cityName;

    public void SetStateName(string stateName) => State = State with { StateName = stateName };

    public void SetCountryName(string countryName) => Country = Country with { CountryName = countryName };
}
