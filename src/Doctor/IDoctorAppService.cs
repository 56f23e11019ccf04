/*
 * Application-service contract for doctors. It covers reads by id, GLAB code or user id, paged
 * lists and SelectTwoDto pick lists, create, update, delete, the activation toggle, id lists, and
 * an export stream. Every result except the export is wrapped in ResultDto.
 */
namespace gardenor.lims.adminpanel.Doctor;

public interface IDoctorAppService : IApplicationService
{
    Task<ResultDto<DoctorDto>> GetAsync(Guid id);

    Task<ResultDto<DoctorDto>> CreateDoctorAsync(CreateDoctorDto input, bool isMigrator = false);

    Task<ResultDto<PagedResultSelectDto<SelectTwoDto<Guid>>>> GetDoctorNamesForAutoCompleteAsync(string term);

    Task<ResultDto<PagedResultSelectDto<SelectTwoDto<Guid>>>> GetDoctorUserNamesForAutoCompleteAsync(string term);

    Task<ResultDto<PagedResultSelectDto<SelectTwoDto<Guid>>>> GetDoctorsSelectTwoListAsync();

    Task<ResultDto<PagedResultDto<DoctorDto>>> GetListAsync(DoctorGetListDto input);

    Task<ResultDto<DoctorDto>> GetDoctorByGlabCodeAsync(string code);

    Task<ResultDto<DoctorDto>> GetByUserIdAsync(Guid id);

    Task<ResultDto<UpdateDoctorDto>> GetUpdateDoctorAsync(Guid id);

    /// <summary>
    /// isGlabUpdate defaults to false, and DoctorManager.UpdateAsync limits the change to GLAB's
    /// fields only when it is true.
    /// </summary>
    Task<ResultDto<DoctorDto>> UpdateDoctorAsync(Guid id, UpdateDoctorDto input, bool? isGlabUpdate = false);

    Task<ResultDto> DeleteDoctorAsync(Guid id);

    Task<ResultDto<DoctorDto>> ToggleUserActivationAsync(Guid id, bool isActive);

    Task<ResultDto<List<Guid>>> GetDoctorGlabUsersIdsListAsync(Guid id);

    Task<ResultDto<List<Guid>>> GetDoctorSpecialtiesIdsListAsync(Guid id);

    /// <summary>
    /// Takes the same filter type as GetListAsync.
    /// </summary>
    Task<IRemoteStreamContent> ExportDoctorAsync(DoctorGetListDto input);
}
