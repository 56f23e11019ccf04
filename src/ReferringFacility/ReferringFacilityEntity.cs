/*
 * Tenant-scoped referring facility with a name, an address and an active flag. It is built through
 * Create and changed only through Update.
 */
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace gardenor.lims.adminpanel.ReferringFacility;

public class ReferringFacilityEntity : AggregateRoot<Guid>, IMultiTenant
{
    public Guid? TenantId { get; private set; }

    public string Name { get; private set; }

    public string Address { get; private set; }

    public bool IsActive { get; private set; }

    private ReferringFacilityEntity()
    {
    }

    private ReferringFacilityEntity(Guid id, string name, string address, bool isActive) : base(id)
    {
        Name = name;
        Address = address;
        IsActive = isActive;
    }

    public static ReferringFacilityEntity Create(Guid id, string name, string address, bool isActive) =>
        new(id, name, address, isActive);

    /// <summary>
    /// Overwrites all three values together, so a caller changing one must pass the current values
    /// of the other two.
    /// </summary>
    public void Update(string name, string address, bool isActive)
    {
        Name = name;
        Address = address;
        IsActive = isActive;
    }
}
