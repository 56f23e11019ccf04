using gardenor.lims.adminpanel.Enums;

namespace gardenor.lims.adminpanel.Branch;

/// <summary>
/// One additional info field of a branch: its value and copies of its type's name, pattern and
/// obligatoriness.
/// </summary>
public record BranchAdditionalInfoValueObject(Guid BranchId, string BranchCode, Guid AdditionalInfoTypeId, string AdditionalInfoTypeName,
    string? AdditionalInfoValue, string? ValidationRegex, ObligatorinessEnum Obligatoriness);
