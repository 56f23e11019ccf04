using gardenor.lims.adminpanel.Enums;

namespace gardenor.lims.adminpanel.InsuranceProvider;

/// <summary>
/// One entry of an insurance provider's log: what was done (Create, Update, Activate, Deactivate),
/// by whom and when.
/// </summary>
public record InsuranceProviderLogValueObject(Guid InsuranceProviderId, string InsuranceProviderCode, string InsuranceProviderName,
    string LogAction, LogTypeEnum LogType, Guid? CreatorId, string? CreatorName, string ActionDescription, DateTime CreationTime);
