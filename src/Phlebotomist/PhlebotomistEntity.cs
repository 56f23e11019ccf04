/*
 * Tenant-scoped phlebotomist aggregate with a version number. It is built only through Create and
 * has no methods that change it afterwards.
 */
using Volo.Abp.Auditing;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace gardenor.lims.adminpanel.Phlebotomist;

/// <summary>
/// A phlebotomist; UserId is the identity user the record belongs to.
/// </summary>
public class PhlebotomistEntity : AggregateRoot<Guid>, IMultiTenant, IHasEntityVersion
{
    public Guid? TenantId { get; private set; }

    /// <summary>
    /// Never assigned in this class. It exists for IHasEntityVersion, and PhlebotomistEto has a
    /// matching field.
    /// </summary>
    public int EntityVersion { get; private set; }

    public string Name { get; private set; }

    public Guid UserId { get; private set; }

    private PhlebotomistEntity()
    {
    }

    private PhlebotomistEntity(Guid id, string name, Guid userId) : base(id)
    {
        Name = name;
        UserId = userId;
    }

    public static PhlebotomistEntity Create(Guid id, string name, Guid userId) => new(id, name, userId);
}
