namespace gardenor.lims.adminpanel.Doctor;

/// <summary>
/// A GLAB user who works for a doctor, with a copy of the user's name.
/// </summary>
public record DoctorGlabUserValueObject(Guid DoctorId, Guid GlabUserId, string GlabUserName)
{
    public static DoctorGlabUserValueObject Create(Guid doctorId, Guid glabUserId, string glabUserName) => new(doctorId, glabUserId, glabUserName);
}
