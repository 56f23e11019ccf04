/*
 * Declares the branch application operations: reading, listing, creating and updating branches,
 * switching them active or inactive, and managing each branch's coverage plans, HIS locations and
 * testing units. Every call but the two activation ones wraps its result in ResultDto, and those
 * two return a bare Task. Changes to coverage plans, HIS locations and testing units answer with
 * the whole branch rather than the changed item.
 */
using gardenor.lims.adminpanel.Branch.TestingUnit;

namespace gardenor.lims.adminpanel.Branch;

public interface IBranchAppService : IApplicationService
{
    Task<ResultDto<BranchDto>> GetAsync(Guid id);

    Task<ResultDto<PagedResultDto<BranchDto>>> GetListAsync(BranchGetListDto input);

    /// <summary>
    /// The isMigrator flag defaults to false, so ordinary callers can leave it out.
    /// </summary>
    Task<ResultDto<BranchDto>> CreateAsync(CreateBranchDto input, bool isMigrator = false);

    Task<ResultDto<BranchDto>> UpdateAsync(Guid id, UpdateBranchDto input);

    /// <summary>
    /// Returns paged select options that match a search term, unlike the unpaged select list below.
    /// </summary>
    Task<ResultDto<PagedResultSelectDto<SelectTwoDto<Guid>>>> GetBranchNamesForAutoCompleteAsync(string term);

    Task<ResultDto<List<SelectTwoDto<Guid>>>> GetBranchesSelectTwoListAsync();

    Task<ResultDto<List<BranchUserDto>>> GetBranchUsersAsync(Guid branchId);

    Task<ResultDto<bool>> IsDefaultBranchAsync(Guid branchId);

    Task DeactivateBranchAsync(Guid id);

    Task ActivateBranchAsync(Guid id);

    Task<ResultDto<PagedResultDto<BranchCoveragePlanSelectionDto>>> GetBranchCoveragePlanSelectionListAsync(BranchCoveragePlanGetListDto input);

    Task<ResultDto<List<BranchLinkedCoveragePlanDto>>> GetBranchCoveragePlansAsync(Guid branchId);

    Task<ResultDto<List<SelectTwoDto<Guid>>>> GetBranchCoveragePlansSelectTwoListByProviderIdAsync(Guid branchId, Guid providerId);

    Task<ResultDto<List<SelectTwoDto<Guid>>>> GetBranchInsuranceProvidersSelectTwoListAsync(Guid branchId);

    Task<ResultDto<BranchDto>> UpdateBranchCoveragePlansAsync(UpdateBranchCoveragePlansDto input);

    Task<ResultDto<PagedResultDto<BranchHISLocationDto>>> GetBranchHISLocationsListAsync(GetBranchHISLocationsListDto input);

    /// <summary>
    /// HIS locations and testing units have long ids and are looked up together with their branch's
    /// id.
    /// </summary>
    Task<ResultDto<BranchHISLocationDto>> GetBranchHISLocationAsync(Guid branchId, long HISLocationId);

    Task<ResultDto<BranchDto>> CreateBranchHISLocationAsync(CreateUpdateBranchHISLocationsDto input);

    Task<ResultDto<BranchDto>> UpdateBranchHISLocationAsync(long id, CreateUpdateBranchHISLocationsDto input);

    Task<ResultDto<BranchDto>> RemoveBranchHISLocationAsync(Guid branchId, long HISLocationId);

    Task<ResultDto<PagedResultDto<BranchTestingUnitDto>>> GetBranchTestingUnitListAsync(BranchTestingUnitGetListDto input);

    Task<ResultDto<BranchTestingUnitDto>> GetBranchTestingUnitAsync(Guid branchId, long testingUnitId);

    Task<ResultDto<BranchDto>> CreateBranchTestingUnitAsync(CreateUpdateBranchTestingUnitDto input);

    Task<ResultDto<BranchDto>> UpdateBranchTestingUnitAsync(long id, CreateUpdateBranchTestingUnitDto input);

    Task<ResultDto<BranchDto>> RemoveBranchTestingUnitAsync(Guid branchId, long testingUnitId);

    /// <summary>
    /// Takes an optional cancellation token and answers with a summary of the run rather than the
    /// branches themselves.
    /// </summary>
    Task<ResultDto<BranchSyncSummaryDto>> SyncMissingBranchesToGlabAsync(CancellationToken cancellationToken = default);
}
