/*
 * Holds a tenant's nationality as an aggregate whose only editable value is its name. Outside code
 * sets the name only through Create and SetName, and TenantId and EntityVersion have private
 * setters that nothing here writes.
 */
using Volo.Abp.Auditing;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace gardenor.lims.adminpanel.Nationality;

public class NationalityEntity : AggregateRoot<Guid>, IMultiTenant, IHasEntityVersion
{
    public Guid? TenantId { get; private set; }

    public int EntityVersion { get; private set; }

    public string Name { get; private set; }

    private NationalityEntity()
    {
    }

    private NationalityEntity(Guid id, string name) : base(id)
    {
        Name = name;
    }

    public static NationalityEntity Create(Guid id, string name) => new(id, name);

    public void SetName(string name) => Name = name;
}
