/*
 * Read form of one doctor specialty: doctor id, specialty id and name, in
 * DoctorSpecialtyValueObject's parameter order.
 */
namespace gardenor.lims.adminpanel.Doctor;

public class DoctorSpecialtyDto
{
    public Guid DoctorId { get; set; }

    public Guid SpecialtyId { get; set; }

    public string Specialty { get; set; }

    public DoctorSpecialtyDto(Guid doctorId, Guid specialtyId, string specialty)
    {
        DoctorId = doctorId;
        SpecialtyId = specialtyId;
        Specialty = specialty;
    }
}
