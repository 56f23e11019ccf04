/*
 * Tenant-scoped tag aggregate whose name changes only through SetName; Create sets only the id and
 * name, while TenantId and EntityVersion have private setters that nothing here assigns.
 */
using Volo.Abp.Auditing;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace gardenor.lims.adminpanel.Tag;

public class TagEntity : AggregateRoot<Guid>, IMultiTenant, IHasEntityVersion
{
    public Guid? TenantId { get; private set; }

    public int EntityVersion { get; private set; }

    public string Name { get; private set; }

    private TagEntity()
    {
    }

    private TagEntity(Guid id, string name) : base(id)
    {
        Name = name;
    }

    public static TagEntity Create(Guid id, string name) => new(id, name);

    public void SetName(string name) => Name = name;
}
