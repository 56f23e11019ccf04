/*
 * Input pair of a specialty's id and name, with no doctor id.
 */
namespace gardenor.lims.adminpanel.Doctor;

public class CreateUpdateDoctorSpecialtyDto
{
    public Guid SpecialtyId { get; set; }

    public string Specialty { get; set; }
}
