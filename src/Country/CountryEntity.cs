/*
 * Tenant-scoped country aggregate that holds only its name and entity version. It is built through
 * the static Create and changed only through SetCountryName.
 */
using Volo.Abp.Auditing;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace gardenor.lims.adminpanel.Country;

public class CountryEntity : AggregateRoot<Guid>, IMultiTenant, IHasEntityVersion
{
    public Guid? TenantId { get; private set; }

    public int EntityVersion { get; private set; }

    public string CountryName { get; private set; }

    private CountryEntity()
    {
    }

    private CountryEntity(Guid id, string countryName) : base(id)
    {
        CountryName = countryName;
    }

    public static CountryEntity Create(Guid id, string countryName) => new(id, countryName);

    public void SetCountryName(string countryName) => CountryName = countryName;
}
