/*
 * Read model of one additional info field of an insurance provider. It has the same seven members,
 * in the same order, as InsuranceProviderAdditionalInfoValueObject, so one can be built from the
 * other field by field. The value and the validation pattern may be null, and the constructor sets
 * all seven.
 */
using gardenor.lims.adminpanel.Enums;

namespace gardenor.lims.adminpanel.InsuranceProvider;

public class InsuranceProviderAdditionalInfoDto
{
    public Guid InsuranceProviderId { get; set; }

    public string InsuranceProviderCode { get; set; }

    public Guid AdditionalInfoTypeId { get; set; }

    public string AdditionalInfoTypeName { get; set; }

    public string? AdditionalInfoValue { get; set; }

    public string? ValidationRegex { get; set; }

    public ObligatorinessEnum Obligatoriness { get; set; }

    public InsuranceProviderAdditionalInfoDto(Guid insuranceProviderId, string insuranceProviderCode, Guid additionalInfoTypeId,
        string additionalInfoTypeName, string? additionalInfoValue, string? validationRegex, ObligatorinessEnum obligatoriness)
    {
        InsuranceProviderId = insuranceProviderId;
        InsuranceProviderCode = insuranceProviderCode;
        AdditionalInfoTypeId = additionalInfoTypeId;
        AdditionalInfoTypeName = additionalInfoTypeName;
        AdditionalInfoValue = additionalInfoValue;
        ValidationRegex = validationRegex;
        Obligatoriness = obligatoriness;
    }
}
