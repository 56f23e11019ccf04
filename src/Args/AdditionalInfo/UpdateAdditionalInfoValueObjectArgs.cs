using gardenor.lims.adminpanel.Enums;

namespace gardenor.lims.adminpanel.Args.AdditionalInfo;

/// <summary>
/// A changed type of the additional info fields that a record keeps with it.
/// </summary>
public class UpdateAdditionalInfoValueObjectArgs
{
    public Guid AdditionalInfoTypeId { get; set; }

    public string AdditionalInfoTypeName { get; set; }

    public string? ValidationRegex { get; set; }

    public ObligatorinessEnum Obligatoriness { get; set; }
}
