namespace gardenor.lims.adminpanel.EventArgs.Doctor;

/// <summary>
/// The lab system's event for doctors merged there into another: SourceDoctorIds are the lab
/// system's ids of the doctors merged away.
/// </summary>
public class DoctorMergedEto
{
    public List<int> SourceDoctorIds { get; set; } = new();

    public string TenantName { get; set; }
}
