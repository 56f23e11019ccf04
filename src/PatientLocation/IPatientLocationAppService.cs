/*
 * Application contract for patient locations: create, read, update, paged listing, and lookups for
 * select lists, the edit form and term autocomplete. Each of these is wrapped in ResultDto. Delete
 * alone returns a bare Task, so it reports nothing back.
 */
namespace gardenor.lims.adminpanel.PatientLocation;

public interface IPatientLocationAppService : IApplicationService
{
    Task<ResultDto<PatientLocationDto>> CreateAsync(CreateUpdatePatientLocationDto input);

    Task DeleteAsync(Guid id);

    Task<ResultDto<PatientLocationDto>> GetAsync(Guid id);

    Task<ResultDto<PatientLocationDto>> UpdateAsync(Guid id, CreateUpdatePatientLocationDto input);

    Task<ResultDto<PagedResultDto<PatientLocationDto>>> GetListAsync(PatientLocationGetListDto input);

    Task<ResultDto<List<SelectTwoDto<Guid>>>> GetPatientLocationsSelectTwoListAsync();

    Task<ResultDto<CreateUpdatePatientLocationDto>> GetPatientLocationForUpdateAsync(Guid id);

    Task<ResultDto<PagedResultSelectDto<SelectTwoDto<Guid>>>> GetPatientLocationNamesForAutoCompleteAsync(string term);
}
