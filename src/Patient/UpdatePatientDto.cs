namespace gardenor.lims.adminpanel.Patient;

/// <summary>
/// A patient to update, and the form that the stored patient fills; a null value keeps what is
/// stored.
/// </summary>
public class UpdatePatientDto : CreateUpdatePatientDto
{
    public Guid Id { get; set; }
}
