/*
 * Application contract for regions: read by id or by name, paged list, a select list of one city's
 * regions, create, update, and delete. Delete alone returns a bare Task.
 */
using gardenor.lims.adminpanel.PagedResultToSelectTwo;

namespace gardenor.lims.adminpanel.Region;

public interface IRegionAppService : IApplicationService
{
    Task<ResultDto<RegionDto>> GetAsync(Guid id);

    Task<ResultDto<PagedResultDto<RegionDto>>> GetListAsync(RegionGetListDto input);

    Task<ResultDto<List<SelectTwoDto<Guid>>>> GetRegionsSelectTwoListByCityIdAsync(Guid cityId);

    Task<ResultDto<RegionDto>> GetRegionByNameAsync(string name);

    Task<ResultDto<RegionDto>> CreateAsync(CreateRegionDto input);

    Task<ResultDto<RegionDto>> UpdateAsync(Guid id, UpdateRegionDto input);

    Task DeleteAsync(Guid id);
}
