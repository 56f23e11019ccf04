/*
 * Tenant-scoped provider category holding only a name. It is built through Create and renamed only
 * through SetName, and the private empty constructor is left for materializing stored rows.
 */
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace gardenor.lims.adminpanel.ProviderCategory;

public class ProviderCategoryEntity : AggregateRoot<Guid>, IMultiTenant
{
    public Guid? TenantId { get; private set; }

    public string Name { get; private set; }

    private ProviderCategoryEntity()
    {
    }

    private ProviderCategoryEntity(Guid id, string name) : base(id)
    {
        Name = name;
    }

    public static ProviderCategoryEntity Create(Guid id, string name) => new(id, name);

    public void SetName(string name) => Name = name;
}
