using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace gardenor.lims.adminpanel.Title;

/// <summary>
/// A person's title (Mr, Dr, ...); Code is the lab system's title id.
/// </summary>
public class TitleEntity : AggregateRoot<Guid>, IMultiTenant
{
    public Guid? TenantId { get; private set; }

    public string Name { get; private set; }

    public string? Code { get; private set; }

    private TitleEntity()
    {
    }

    private TitleEntity(Guid id, string name, string? code) : base(id)
    {
        Name = name;
        Code = code;
    }

    public static TitleEntity Create(Guid id, string name, string? code) => new(id, name, code);

    public void SetName(string name) => Name = name;
}
