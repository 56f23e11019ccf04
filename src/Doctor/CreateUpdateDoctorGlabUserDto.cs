/*
 * Input pair of a GLAB user's id and name, with no doctor id.
 */
namespace gardenor.lims.adminpanel.Doctor;

public class CreateUpdateDoctorGlabUserDto
{
    public Guid GlabUserId { get; set; }

    public string GlabUserName { get; set; }
}
