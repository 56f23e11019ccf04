namespace gardenor.lims.adminpanel.Doctor;

/// <summary>
/// A specialty of a doctor, with a copy of its name.
/// </summary>
public record DoctorSpecialtyValueObject(Guid DoctorId, Guid SpecialtyId, string Specialty)
{
    public static DoctorSpecialtyValueObject Create(Guid doctorId, Guid specialtyId, string specialty) => new(doctorId, specialtyId, specialty);
}
