using gardenor.lims.adminpanel.Args.AdditionalInfo;

namespace gardenor.lims.adminpanel.Args.Doctor;

/// <summary>
/// The additional info fields that replace those a doctor keeps.
/// </summary>
public class AddAdditionalInfoToDoctorArgs
{
    public Guid DoctorId { get; set; }

    public List<AdditionalInfoValueObjectArgs> AdditionalInfo { get; set; }
}
