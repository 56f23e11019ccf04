/*
 * Declares the domain operations on branch aggregates, most of them answering with a FluentResults
 * Result around the changed branch. HIS location calls and most others take a loaded BranchEntity,
 * while testing unit and branch user calls take only the branch id. Filtered queries come back as
 * IQueryable for callers to page and sort. GetQueryableAsync is the only member whose result is
 * not wrapped in a Result.
 */
using FluentResults;
using gardenor.lims.adminpanel.Args.AdditionalInfo;
using gardenor.lims.adminpanel.Args.Branch;

namespace gardenor.lims.adminpanel.Branch;

public interface IBranchManager
{
    Task<Result<BranchEntity>> GetAsync(Guid id);

    Task<Result<IQueryable<BranchEntity>>> CreateFilteredQueryAsync(BranchCreateFilteredQueryArgs args);

    Task<IQueryable<BranchEntity>> GetQueryableAsync();

    Task<Result<BranchEntity>> CreateAsync(BranchEntity branch);

    Task<Result<BranchEntity>> UpdateAsync(BranchEntity branch, UpdateBranchArgs args);

    Task<Result<BranchEntity>> AddWorkingTimesAsync(BranchEntity branch, AddWorkingTimesToBranchArgs args);

    /// <summary>
    /// Working times and additional info each have a removal call that takes nothing but the
    /// branch.
    /// </summary>
    Task<Result<BranchEntity>> RemoveWorkingTimesAsync(BranchEntity branch);

    Task<Result<BranchEntity>> AddAdditionalInfoAsync(BranchEntity branch, AddAdditionalInfoToBranchArgs args);

    Task<Result<BranchEntity>> RemoveAdditionalInfoAsync(BranchEntity branch);

    Task<Result<BranchEntity>> ActivateBranchAsync(BranchEntity branch);

    Task<Result<BranchEntity>> DeactivateBranchAsync(BranchEntity branch);

    Task<Result<BranchEntity>> AddCoveragePlansAsync(BranchEntity branch, AddCoveragePlansToBranchArgs args);

    Task<Result<int>> SyncCoveragePlanBranchesAsync(SyncCoveragePlanBranchesArgs args);

    Task<Result<IQueryable<BranchHISLocationsEntity>>> CreateHISLocationsFilteredQueryAsync(Guid branchId, string? hisLocationName);

    Task<Result<BranchEntity>> AddHisLocationAsync(BranchEntity branch, string hisLocationName, int priority);

    Task<Result<BranchEntity>> UpdateBranchHISLocationAsync(BranchEntity branch, long hisLocationId, string hisLocationName, int priority);

    Task<Result<BranchEntity>> RemoveHISLocationAsync(BranchEntity branch, long hisLocationId);

    Task<Result<IQueryable<BranchTestingUnitEntity>>> CreateTestingUnitsFilteredQueryAsync(Guid branchId, string? name);

    /// <summary>
    /// Users map user id to user name, and the dictionary may be null.
    /// </summary>
    Task<Result<BranchEntity>> AddTestingUnitAsync(Guid branchId, string name, Dictionary<Guid, string>? users);

    Task<Result<BranchEntity>> UpdateTestingUnitAsync(Guid branchId, long testingUnitId, string name, Dictionary<Guid, string>? users);

    Task<Result<BranchEntity>> RemoveTestingUnitAsync(Guid branchId, long testingUnitId);

    Task<Result<BranchEntity>> AddBranchUserAsync(Guid branchId, Guid userId, string userName);

    Task<Result> UpdateBranchRegionAsync(UpdateBranchRegionArgs args);

    Task<Result> UpdateAdditionalInfoAsync(Guid branchId, UpdateAdditionalInfoValueObjectArgs args);
}
