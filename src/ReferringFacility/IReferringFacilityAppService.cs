/*
 * Application contract for referring facilities: read, paged list, select list, create from the
 * read model itself, update from UpdateReferringFacilityArgs, and delete. Delete alone returns a
 * bare Task.
 */
using gardenor.lims.adminpanel.Args.ReferringFacility;

namespace gardenor.lims.adminpanel.ReferringFacility;

public interface IReferringFacilityAppService : IApplicationService
{
    Task<ResultDto<ReferringFacilityDto>> GetAsync(Guid id);

    Task<ResultDto<PagedResultDto<ReferringFacilityDto>>> GetListAsync(GetListReferringFacilityDto input);

    Task<ResultDto<List<SelectTwoDto<Guid>>>> GetReferringFacilitySelectTwoListAsync();

    Task<ResultDto<ReferringFacilityDto>> CreateAsync(ReferringFacilityDto input);

    Task<ResultDto<ReferringFacilityDto>> UpdateAsync(Guid id, UpdateReferringFacilityArgs input);

    Task DeleteAsync(Guid id);
}
