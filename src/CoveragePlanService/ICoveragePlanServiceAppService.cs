/*
 * Application contract for the services priced on coverage plans. It covers reads by id or by
 * service and plan, create and update from CreateUpdateCoveragePlanServiceDto, deletion of several
 * rows of one plan, a paged filtered list and select-box lists. Each result is wrapped in
 * ResultDto.
 */
using gardenor.lims.adminpanel.Service;

namespace gardenor.lims.adminpanel.CoveragePlanService;

public interface ICoveragePlanServiceAppService : IApplicationService
{
    Task<ResultDto<CoveragePlanServiceDto>> GetAsync(Guid id);

    Task<ResultDto<CoveragePlanServiceDto>> CreateAsync(CreateUpdateCoveragePlanServiceDto input);

    Task<ResultDto<CoveragePlanServiceDto>> UpdateAsync(Guid id, CreateUpdateCoveragePlanServiceDto input);

    Task<ResultDto<CreateUpdateCoveragePlanServiceDto>> GetForUpdateAsync(Guid id);

    Task<ResultDto> DeleteManyAsync(Guid coveragePlanId, Guid[] ids);

    Task<ResultDto<PagedResultDto<CoveragePlanServiceDto>>> GetListAsync(CoveragePlanServiceGetListDto input);

    Task<ResultDto<PagedResultSelectDto<SelectTwoDto<Guid>>>> GetNamesForAutoCompleteByCoveragePlanIdAsync(Guid coveragePlanId, string term);

    Task<ResultDto<List<SelectTwoDto<Guid>>>> GetCoveragePlanServicesSelectTwoListByCoveragePlanIdAsync(Guid coveragePlanId);

    Task<ResultDto<CoveragePlanServiceDto>> GetByServiceAndCoveragePlanIdAsync(Guid serviceId, Guid coveraegPlanId);

    /// <summary>
    /// Takes a full service DTO together with a main price list id and a plan id; isMigrator
    /// defaults to false.
    /// </summary>
    Task<ResultDto<CoveragePlanServiceDto>> CreateServiceWithMainPriceListAndCoveragePlanAsync(CreateUpdateServiceDto service, Guid mainPriceListId,
        Guid coveragePlanId, bool isMigrator = false);
}
