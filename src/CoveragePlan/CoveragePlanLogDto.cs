/*
 * Carries one coverage plan log entry out to callers. It records which plan, what action, which
 * service if any, and the changed field with its old and new values. It also records who made the
 * change and when. The constructor copies each of its fifteen arguments into the property of the
 * same name, so callers must pass them in parameter order.
 */
using gardenor.lims.adminpanel.Enums;

namespace gardenor.lims.adminpanel.CoveragePlan;

public class CoveragePlanLogDto
{
    public Guid CoveragePlanId { get; set; }

    public string CoveragePlanCode { get; set; }

    public string CoveragePlanName { get; set; }

    public CoveragePlanLogActionEnum Action { get; set; }

    /// <summary>
    /// This and the other service fields are nullable, so an entry may name no service.
    /// </summary>
    public Guid? ServiceId { get; set; }

    public string? ServiceHISCode { get; set; }

    public string? ServiceCode { get; set; }

    public string? ServiceName { get; set; }

    /// <summary>
    /// ChangedValue names what changed; OldValue and UpdatedValue hold it before and after.
    /// </summary>
    public string? ChangedValue { get; set; }

    public string? OldValue { get; set; }

    public string? UpdatedValue { get; set; }

    public Guid? CreatorId { get; set; }

    public string? CreatorName { get; set; }

    public string ActionDescription { get; set; }

    public DateTime CreationTime { get; set; }

    public CoveragePlanLogDto(Guid coveragePlanId, string coveragePlanCode, string coveragePlanName,
        CoveragePlanLogActionEnum action, Guid? serviceId, string? serviceHISCode, string? serviceCode, string? serviceName,
        string? changedValue, string? oldValue, string? updatedValue, Guid? creatorId, string? creatorName,
        string actionDescription, DateTime creationTime)
    {
        CoveragePlanId = coveragePlanId;
        CoveragePlanCode = coveragePlanCode;
        CoveragePlanName = coveragePlanName;
        Action = action;
        ServiceId = serviceId;
        ServiceHISCode = serviceHISCode;
        ServiceCode = serviceCode;
        ServiceName = serviceName;
        ChangedValue = changedValue;
        OldValue = oldValue;
        UpdatedValue = updatedValue;
        CreatorId = creatorId;
        CreatorName = creatorName;
        ActionDescription = actionDescription;
        CreationTime = creationTime;
    }
}
