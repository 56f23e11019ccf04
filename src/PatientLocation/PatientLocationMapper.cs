/*
 * Extension methods that copy a location entity's id and name into its read DTO, or only its name
 * into the edit DTO.
 */
namespace gardenor.lims.adminpanel.PatientLocation;

public static class PatientLocationMapper
{
    public static PatientLocationDto ToPatientLocationDto(this PatientLocationEntity source)
    {
        return new PatientLocationDto(source.Id, source.Name);
    }

    public static CreateUpdatePatientLocationDto ToCreateUpdatePatientLocationDto(
        this PatientLocationEntity source)
    {
        return new CreateUpdatePatientLocationDto()
        {
            Name = source.Name
        };
    }
}
