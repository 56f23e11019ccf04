/*
 * Read form of one GLAB user linked to a doctor, holding DoctorGlabUserValueObject's three values
 * in the same order.
 */
namespace gardenor.lims.adminpanel.Doctor;

public class DoctorGlabUserDto
{
    public Guid DoctorId { get; set; }

    public Guid GlabUserId { get; set; }

    public string GlabUserName { get; set; }

    public DoctorGlabUserDto(Guid doctorId, Guid glabUserId, string glabUserName)
    {
        DoctorId = doctorId;
        GlabUserId = glabUserId;
        GlabUserName = glabUserName;
    }
}
