/*
 * Declares patient creation and update, each returning the patient as a PatientDto inside a
 * ResultDto.
 */
namespace gardenor.lims.adminpanel.Patient;

public interface IPatientAppService : IApplicationService
{
    Task<ResultDto<PatientDto>> CreatePatientAsync(CreatePatientDto input);

    Task<ResultDto<PatientDto>> UpdatePatientAsync(Guid id, UpdatePatientDto input);
}
