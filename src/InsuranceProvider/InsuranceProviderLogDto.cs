/*
 * Carries one insurance provider log entry out to callers, with the same nine fields as
 * InsuranceProviderLogValueObject, each set once by the constructor.
 */
using gardenor.lims.adminpanel.Enums;

namespace gardenor.lims.adminpanel.InsuranceProvider;

public class InsuranceProviderLogDto
{
    public Guid InsuranceProviderId { get; set; }

    public string InsuranceProviderCode { get; set; }

    public string InsuranceProviderName { get; set; }

    /// <summary>
    /// Entries written by InsuranceProviderManager hold Create, Update, Activate or Deactivate
    /// here, each with LogType ActionLog.
    /// </summary>
    public string LogAction { get; set; }

    public LogTypeEnum LogType { get; set; }

    /// <summary>
    /// Null, along with CreatorName, when the entry was written with no signed-in user.
    /// </summary>
    public Guid? CreatorId { get; set; }

    public string? CreatorName { get; set; }

    public string ActionDescription { get; set; }

    /// <summary>
    /// Stamped with DateTime.UtcNow by the manager, so read it as UTC.
    /// </summary>
    public DateTime CreationTime { get; set; }

    public InsuranceProviderLogDto(Guid insuranceProviderId, string insuranceProviderCode, string insuranceProviderName,
        string logAction, LogTypeEnum logType, Guid? creatorId, string? creatorName, string actionDescription,
        DateTime creationTime)
    {
        InsuranceProviderId = insuranceProviderId;
        InsuranceProviderCode = insuranceProviderCode;
        InsuranceProviderName = insuranceProviderName;
        LogAction = logAction;
        LogType = logType;
        CreatorId = creatorId;
        CreatorName = creatorName;
        ActionDescription = actionDescription;
        CreationTime = creationTime;
    }
}
