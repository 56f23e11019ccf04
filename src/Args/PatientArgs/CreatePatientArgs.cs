/*
 * Patient creation input: every update field, plus an optional integer LisPatientId.
 */
namespace gardenor.lims.adminpanel.Args.PatientArgs;

public class CreatePatientArgs : UpdatePatientArgs
{
    public int? LisPatientId { get; set; }
}
