using gardenor.lims.adminpanel.Enums;

namespace gardenor.lims.adminpanel.Service;

/// <summary>
/// A service as its entity change events carry it to other services.
/// </summary>
public class ServiceEto
{
    public Guid Id { get; set; }

    public Guid? TenantId { get; set; }

    public string Name { get; set; }

    public string Code { get; set; }

    public string HISCode { get; set; }

    public ServiceTypeEnum ServiceType { get; set; }

    public bool Taxable { get; set; }

    public bool Discountable { get; set; }

    public bool PreAuthorization { get; set; }

    public bool Refundable { get; set; }

    public bool IsPrintable { get; set; }

    public bool IsActive { get; set; }

    public int EntityVersion { get; set; }
}
