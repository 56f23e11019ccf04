/*
 * The application contract for coverage plans. It covers lookups by id or name, paged lists,
 * select and autocomplete lists, and create, update and delete. It also covers activation, branch
 * listing, and Excel export and upload. Every method except the export wraps its answer in
 * ResultDto, so failures come back as data; the export returns the raw file stream.
 */
namespace gardenor.lims.adminpanel.CoveragePlan;

public interface ICoveragePlanAppService : IApplicationService
{
    Task<ResultDto<CoveragePlanDto>> GetAsync(Guid id);

    Task<ResultDto<CoveragePlanDto>> GetCoveragePlanByNameAsync(string name);

    /// <summary>
    /// Returns the plan in the shape that UpdateAsync takes, for editing.
    /// </summary>
    Task<ResultDto<UpdateCoveragePlanDto>> GetForUpdateAsync(Guid id);

    Task<ResultDto<PagedResultDto<CoveragePlanDto>>> GetListAsync(CoveragePlanGetListDto input);

    Task<ResultDto<PagedResultDto<CoveragePlanDto>>> GetCoveragePlansListForLinkedRequirementsAsync(CoveragePlanGetListDto input);

    Task<ResultDto<PagedResultDto<CoveragePlanLogDto>>> GetCoveragePlanLogListAsync(CoveragePlanLogGetListDto input);

    Task<ResultDto<List<SelectTwoDto<Guid>>>> GetCoveragePlansSelectTwoListByProviderIdAsync(Guid providerId);

    Task<ResultDto<CoveragePlanDto>> CreateAsync(CreateCoveragePlanDto input);

    Task<ResultDto<CoveragePlanDto>> UpdateAsync(Guid id, UpdateCoveragePlanDto input);

    Task<ResultDto> DeleteAsync(Guid id);

    Task<ResultDto> DeleteManyAsync(List<Guid> ids);

    Task<ResultDto<PagedResultSelectDto<SelectTwoDto<Guid>>>> GetCoveragePlanNamesForAutoCompleteAsync(string term);

    Task<ResultDto<List<SelectTwoDto<Guid>>>> GetCoveragePlansSelectTwoListByProviderIdForAutoCompleteAsync(Guid providerId, string term);

    Task<ResultDto<List<CoveragePlanBranchDto>>> GetCoveragePlanBranchesAsync(Guid coveragePlanId);

    Task<ResultDto<CoveragePlanDto>> ToggleCoveragePlanActivationAsync(Guid id, bool isActive);

    Task<IRemoteStreamContent> ExportCoveragePlanAsync(Guid id);

    /// <summary>
    /// Takes the sheet as a stream; the result reports only success or failure.
    /// </summary>
    Task<ResultDto> UploadAsync(IRemoteStreamContent excelSheet);
}
