namespace gardenor.lims.adminpanel.Patient;

/// <summary>
/// A patient to create. GLAB's patient events give GLAB's id as PatientId, which serves as
/// LisPatientId when that is not given.
/// </summary>
public class CreatePatientDto : CreateUpdatePatientDto
{
    public int? PatientId { get; set; }
}
