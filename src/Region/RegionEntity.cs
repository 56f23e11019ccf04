/*
 * A multi-tenant region aggregate that holds its own name plus copies of the id and name of its
 * city, state and country, each as a value object. Create builds all three parts at once. After
 * that, the public methods change only names: each setter replaces a part with a copy that has the
 * new name and the same id. TenantId and EntityVersion have private setters, and nothing in this
 * class assigns them.
 */
using gardenor.lims.adminpanel.City;
using gardenor.lims.adminpanel.Country;
using gardenor.lims.adminpanel.State;
using Volo.Abp.Auditing;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace gardenor.lims.adminpanel.Region;

public class RegionEntity : AggregateRoot<Guid>, IMultiTenant, IHasEntityVersion
{
    public Guid? TenantId { get; private set; }

    public int EntityVersion { get; private set; }

    public string RegionName { get; private set; }

    public CityValueObject City { get; private set; }

    public StateValueObject State { get; private set; }

    public CountryValueObject Country { get; private set; }

    /// <summary>
    /// Private and empty, so code outside the class can build a region only through Create.
    /// </summary>
    private RegionEntity()
    {
    }

    private RegionEntity(Guid id, string regionName, CityValueObject city, StateValueObject state, CountryValueObject country)
        : base(id)
    {
        RegionName = regionName;
        City = city;
        State = state;
        Country = country;
    }

    public static RegionEntity Create(Guid id, string regionName, Guid cityId, string cityName, Guid stateId,
        string stateName, Guid countryId, string countryName) =>
        new(id, regionName, new CityValueObject(cityId, cityName), new StateValueObject(stateId, stateName),
            new CountryValueObject(countryId, countryName));

    public void SetRegionName(string regionName) => RegionName = regionName;

    /// <summary>
    /// The with expression keeps CityId and swaps only the name, so this setter never moves a
    /// region to another city.
    /// </summary>
    public void SetCityName(string cityName) => City = City with { CityName = cityName };

    public void SetStateName(string stateName) => State = State with { StateName = stateName };

    public void SetCountryName(string countryName) => Country = Country with { CountryName = countryName };
}
