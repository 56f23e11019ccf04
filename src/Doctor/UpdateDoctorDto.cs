namespace gardenor.lims.adminpanel.Doctor;

/// <summary>
/// A doctor to update, and the update form that GetUpdateDoctorAsync fills from the stored doctor.
/// </summary>
public class UpdateDoctorDto : CreateUpdateDoctorDto
{
    public Guid Id { get; set; }
}
