using gardenor.lims.adminpanel.Enums;

namespace gardenor.lims.adminpanel.LocalEventArgs.CoveragePlanService;

/// <summary>
/// Something done to a coverage plan's services, to be written to the plan's log.
/// </summary>
public class CoveragePlanServiceActionDoneEto
{
    public Guid TenantId { get; set; }

    public Guid CoveragePlanId { get; set; }

    public Guid? CreatorId { get; set; }

    public string? CreatorName { get; set; }

    public CoveragePlanLogActionEnum Action { get; set; }

    public string? ChangedValue { get; set; }

    public string? OldValue { get; set; }

    public string? UpdatedValue { get; set; }

    public Guid? ServiceId { get; set; }

    public string? ServiceCode { get; set; }

    public string? ServiceHISCode { get; set; }

    public string? ServiceName { get; set; }
}
