/*
 * Application contract for services that wraps each result in ResultDto. It covers single and
 * paged reads, select lists, autocomplete lookups by term, create, update and delete, batch
 * lookups by id, and parent lookups from child service ids.
 */
namespace gardenor.lims.adminpanel.Service;

public interface IServiceServiceAppService : IApplicationService
{
    Task<ResultDto<ServiceDto>> GetAsync(Guid id);

    Task<ResultDto<ServiceDto>> GetByCodeAsync(string code);

    Task<ResultDto<bool>> CheckIfServiceCanBeProfileAsync(Guid serviceId);

    Task<ResultDto<PagedResultDto<ServiceDto>>> GetListAsync(ServiceGetListDto input);

    Task<ResultDto<List<SelectTwoDto<Guid>>>> GetServicesSelectTwoListAsync();

    Task<ResultDto<PagedResultSelectDto<SelectTwoDto<Guid>>>> GetNotProfileServicesForAutoCompleteAsync(string term);

    Task<ResultDto<PagedResultSelectDto<SelectTwoDto<Guid>>>> GetServicesForAutoCompleteAsync(string term);

    /// <summary>
    /// isMigrator defaults to false, so ordinary callers can leave it out.
    /// </summary>
    Task<ResultDto<ServiceDto>> CreateAsync(CreateUpdateServiceDto input, bool isMigrator = false);

    Task<ResultDto<ServiceDto>> UpdateAsync(Guid id, CreateUpdateServiceDto input);

    Task<ResultDto> DeleteAsync(Guid id);

    Task<ResultDto<PagedResultSelectDto<SelectTwoDto<Guid>>>> GetServiceNamesForAutoCompleteAsync(string term);

    Task<ResultDto<List<ServiceDto>>> GetServicesByIdsAsync(Guid[] ids);

    Task<ResultDto<List<Guid>>> GetParentServiceIdsAsync(Guid[] childServiceIds);

    Task<ResultDto<bool>> TryEnsureExternalServiceMappingByCodeAsync(string code);
}
