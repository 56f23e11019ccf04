using gardenor.lims.adminpanel.Enums;

namespace gardenor.lims.adminpanel.InsuranceProvider;

/// <summary>
/// One additional info field of an insurance provider: its value and copies of its type's name,
/// pattern and obligatoriness.
/// </summary>
public record InsuranceProviderAdditionalInfoValueObject(Guid InsuranceProviderId, string InsuranceProviderCode, Guid AdditionalInfoTypeId,
    string AdditionalInfoTypeName, string? AdditionalInfoValue, string? ValidationRegex, ObligatorinessEnum Obligatoriness);
