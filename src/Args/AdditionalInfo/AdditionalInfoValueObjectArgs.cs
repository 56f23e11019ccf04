using gardenor.lims.adminpanel.Enums;

namespace gardenor.lims.adminpanel.Args.AdditionalInfo;

/// <summary>
/// One additional info field of a record, as the record's own manager stores it.
/// </summary>
public class AdditionalInfoValueObjectArgs
{
    public Guid AdditionalInfoTypeId { get; set; }

    public string AdditionalInfoTypeName { get; set; }

    public string? AdditionalInfoValue { get; set; }

    public string? ValidationRegex { get; set; }

    public ObligatorinessEnum Obligatoriness { get; set; }
}
