namespace gardenor.lims.adminpanel.Doctor;

/// <summary>
/// A doctor to create; with UserId the doctor takes that existing user as login, without it a login
/// user is created from UserName (else the code), Email and Password.
/// </summary>
public class CreateDoctorDto : CreateUpdateDoctorDto
{
    public Guid? UserId { get; set; }
}
