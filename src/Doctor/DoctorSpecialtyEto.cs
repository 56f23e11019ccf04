/*
 * Settable event form of one doctor specialty, with no constructor.
 */
namespace gardenor.lims.adminpanel.Doctor;

public class DoctorSpecialtyEto
{
    public Guid DoctorId { get; set; }

    public Guid SpecialtyId { get; set; }

    public string Specialty { get; set; }
}
