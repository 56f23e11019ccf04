/*
 * Event form of one doctor additional info field, with DoctorAdditionalInfoDto's six members but
 * only setters and no constructor.
 */
using gardenor.lims.adminpanel.Enums;

namespace gardenor.lims.adminpanel.Doctor;

public class DoctorAdditionalInfoEto
{
    public Guid DoctorId { get; set; }

    public Guid AdditionalInfoTypeId { get; set; }

    public string AdditionalInfoTypeName { get; set; }

    public string? AdditionalInfoValue { get; set; }

    public string? ValidationRegex { get; set; }

    public ObligatorinessEnum Obligatoriness { get; set; }
}
