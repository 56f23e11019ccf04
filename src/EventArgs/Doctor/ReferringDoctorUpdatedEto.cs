namespace gardenor.lims.adminpanel.EventArgs.Doctor;

/// <summary>
/// The lab system's event for a referring doctor updated there; Code is its doctor id.
/// </summary>
public class ReferringDoctorUpdatedEto
{
    public string Code { get; set; }

    public string Name { get; set; }

    public string? Password { get; set; }

    public string? Note { get; set; }

    public string? Mobile { get; set; }

    public string TenantName { get; set; }
}
