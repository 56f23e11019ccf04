using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace gardenor.lims.adminpanel.Announcement;

/// <summary>
/// ImagePath holds the file management record id. The maps of adminpanelApplicationAutoMapperProfile
/// create and update it.
/// </summary>
public class AnnouncementEntity : AggregateRoot<Guid>, IMultiTenant
{
    public Guid? TenantId { get; private set; }

    public string Title { get; private set; }

    public string? Description { get; private set; }

    public string? Content { get; private set; }

    public string? ImagePath { get; private set; }

    public bool Active { get; private set; }

    private AnnouncementEntity()
    {
    }
}
