/*
 * Input for creating or renaming a patient location: only its name.
 */
namespace gardenor.lims.adminpanel.PatientLocation;

public class CreateUpdatePatientLocationDto
{
    public string Name { get; set; }
}
