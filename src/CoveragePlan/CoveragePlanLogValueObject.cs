/*
 * Builds a log entry of a coverage plan from CreateCoveragePlanLogArgs. Every property is
 * init-only, so an entry cannot change after Create. Because it is a record, two entries with the
 * same fields compare equal. Create copies each field of the args one to one, with no checks or
 * defaults, so null or empty values pass through as given.
 */
using gardenor.lims.adminpanel.Args.CoveragePlan;
using gardenor.lims.adminpanel.Enums;

namespace gardenor.lims.adminpanel.CoveragePlan;

/// <summary>
/// One entry of a coverage plan's log: what was done to which service, by whom, with the values
/// before and after.
/// </summary>
public record CoveragePlanLogValueObject
{
    /// <summary>
    /// The kind of log this entry is; CoveragePlanLogDto has no such field, so mapping to it drops
    /// this value.
    /// </summary>
    public LogTypeEnum LogType { get; init; }

    public DateTime CreationTime { get; init; }

    public Guid? CreatorId { get; init; }

    public string? CreatorName { get; init; }

    public Guid CoveragePlanId { get; init; }

    /// <summary>
    /// This is nullable here, though CoveragePlanLogDto's CoveragePlanCode is not, so a null code
    /// reaches the DTO as null.
    /// </summary>
    public string? CoveragePlanCode { get; init; }

    public string CoveragePlanName { get; init; }

    public CoveragePlanLogActionEnum Action { get; init; }

    public string? ChangedValue { get; init; }

    public string? OldValue { get; init; }

    public string? UpdatedValue { get; init; }

    public Guid? ServiceId { get; init; }

    public string? ServiceCode { get; init; }

    public string? ServiceHISCode { get; init; }

    public string? ServiceName { get; init; }

    public string ActionDescription { get; init; }

    public static CoveragePlanLogValueObject Create(CreateCoveragePlanLogArgs args) => new()
    {
        LogType = args.LogType,
        CreationTime = args.CreationTime,
        CreatorId = args.CreatorId,
        CreatorName = args.CreatorName,
        CoveragePlanId = args.CoveragePlanId,
        CoveragePlanCode = args.CoveragePlanCode,
        CoveragePlanName = args.CoveragePlanName,
        Action = args.Action,
        ChangedValue = args.ChangedValue,
        OldValue = args.OldValue,
        UpdatedValue = args.UpdatedValue,
        ServiceId = args.ServiceId,
        ServiceCode = args.ServiceCode,
        ServiceHISCode = args.ServiceHISCode,
        ServiceName = args.ServiceName,
        ActionDescription = args.ActionDescription
    };
}
