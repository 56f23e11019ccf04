/*
 * Carries one additional info field of a branch outward: the branch's id and code, the field
 * type's id and name, the value, an optional validation pattern and how obligatory the field is.
 * The constructor copies its seven arguments into the matching properties.
 */
using gardenor.lims.adminpanel.Enums;

namespace gardenor.lims.adminpanel.Branch;

public class BranchAdditionalInfoDto
{
    public Guid BranchId { get; set; }

    public string BranchCode { get; set; }

    public Guid AdditionalInfoTypeId { get; set; }

    public string AdditionalInfoTypeName { get; set; }

    public string? AdditionalInfoValue { get; set; }

    public string? ValidationRegex { get; set; }

    public ObligatorinessEnum Obligatoriness { get; set; }

    public BranchAdditionalInfoDto(Guid branchId, string branchCode, Guid additionalInfoTypeId, string additionalInfoTypeName,
        string? additionalInfoValue, string? validationRegex, ObligatorinessEnum obligatoriness)
    {
        BranchId = branchId;
        BranchCode = branchCode;
        AdditionalInfoTypeId = additionalInfoTypeId;
        AdditionalInfoTypeName = additionalInfoTypeName;
        AdditionalInfoValue = additionalInfoValue;
        ValidationRegex = validationRegex;
        Obligatoriness = obligatoriness;
    }
}
