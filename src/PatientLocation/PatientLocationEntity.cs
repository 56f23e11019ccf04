/*
 * Tenant-scoped patient location holding just a name. New ones come from Create, names change only
 * through SetName, and the private empty constructor is left for materializing stored rows.
 */
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace gardenor.lims.adminpanel.PatientLocation;

public class PatientLocationEntity : AggregateRoot<Guid>, IMultiTenant
{
    public Guid? TenantId { get; private set; }

    public string Name { get; private set; }

    private PatientLocationEntity()
    {
    }

    private PatientLocationEntity(Guid id, string name) : base(id)
    {
        Name = name;
    }

    public static PatientLocationEntity Create(Guid id, string name) => new(id, name);

    public void SetName(string name) => Name = name;
}
