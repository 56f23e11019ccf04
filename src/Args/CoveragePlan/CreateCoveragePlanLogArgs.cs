/*
 * Describes one coverage plan log entry: its type, its time and optional creator, the plan it
 * concerns, the action, optional changed, old and updated values, optional service details, and a
 * description.
 */
using gardenor.lims.adminpanel.Enums;

namespace gardenor.lims.adminpanel.Args.CoveragePlan;

public class CreateCoveragePlanLogArgs
{
    public LogTypeEnum LogType { get; set; }

    public DateTime CreationTime { get; set; }

    public Guid? CreatorId { get; set; }

    public string? CreatorName { get; set; }

    public Guid CoveragePlanId { get; set; }

    public string CoveragePlanCode { get; set; }

    public string CoveragePlanName { get; set; }

    public CoveragePlanLogActionEnum Action { get; set; }

    public string? ChangedValue { get; set; }

    public string? OldValue { get; set; }

    public string? UpdatedValue { get; set; }

    /// <summary>
    /// Nullable, like the other service fields, so an entry can name no service.
    /// </summary>
    public Guid? ServiceId { get; set; }

    public string? ServiceCode { get; set; }

    public string? ServiceHISCode { get; set; }

    public string? ServiceName { get; set; }

    public string ActionDescription { get; set; }
}
