/*
 * Applies changes to BranchEntity aggregates through the branch repository and wraps results in
 * FluentResults. A missing HIS location or testing unit gives a failed result, while a missing
 * branch loaded with GetAsync lets the repository throw. Most update methods take an already
 * loaded branch, change it through its own methods and then call UpdateAsync; the testing unit and
 * user methods load the branch by id themselves. Only UpdateAsync, ActivateBranchAsync and
 * DeactivateBranchAsync go through SaveAndPublishUpdatedAsync, so only they publish
 * BranchUpdatedLocalEto. The HIS location and testing unit repositories serve only the per-branch
 * list queries.
 */
using FluentResults;
using gardenor.lims.adminpanel.Args.AdditionalInfo;
using gardenor.lims.adminpanel.Args.Branch;
using gardenor.lims.adminpanel.LocalEventArgs.Branch;
using gardenor.lims.adminpanel.Localization;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.EventBus.Local;

namespace gardenor.lims.adminpanel.Branch;

/// <summary>
/// Keeps branches with their testing units and hospital information system locations; a change of
/// a branch's name or active status raises the local event that carries it on to the coverage plans
/// allowed at it.
/// </summary>
public class BranchManager : IBranchManager, ITransientDependency
{
    private readonly IRepository<BranchEntity, Guid> BranchRepository;
    private readonly IRepository<BranchHISLocationsEntity, long> HISLocationRepository;
    private readonly IRepository<BranchTestingUnitEntity, long> TestingUnitRepository;
    private readonly IStringLocalizer<adminpanelResource> Localizer;
    private readonly ILocalEventBus LocalEventBus;

    public BranchManager(IRepository<BranchEntity, Guid> branchRepository, IRepository<BranchHISLocationsEntity, long> hisLocationRepository,
        IRepository<BranchTestingUnitEntity, long> testingUnitRepository, IStringLocalizer<adminpanelResource> localizer, ILocalEventBus localEventBus)
    {
        BranchRepository = branchRepository;
        HISLocationRepository = hisLocationRepository;
        TestingUnitRepository = testingUnitRepository;
        Localizer = localizer;
        LocalEventBus = localEventBus;
    }

    // An unknown id throws EntityNotFoundException from the repository.
    public async Task<Result<BranchEntity>> GetAsync(Guid id) => Result.Ok(await BranchRepository.GetAsync(id));

    // Only the filters that are set apply.
    public async Task<Result<IQueryable<BranchEntity>>> CreateFilteredQueryAsync(BranchCreateFilteredQueryArgs args)
    {
        // A list filter counts as set only when it holds at least one id, and a text filter only
        // when it is not blank. Text filters are substring matches. Provider and plan filters
        // leave out branches that have none, and a testing unit or HIS location id filter keeps a
        // branch if any one of its entries matches. Example: Name "lab" with ActiveStatus true
        // keeps active branches whose name contains "lab".
        var query = await BranchRepository.GetQueryableAsync();
        return Result.Ok(query
            .WhereIf(args.BranchIds is { Count: > 0 }, b => args.BranchIds!.Contains(b.Id))
            .WhereIf(!string.IsNullOrWhiteSpace(args.BranchCode), b => b.BranchCode.Contains(args.BranchCode!))
            .WhereIf(!string.IsNullOrWhiteSpace(args.Name), b => b.Name.Contains(args.Name!))
            .WhereIf(!string.IsNullOrWhiteSpace(args.Address), b => b.Address.Contains(args.Address!))
            .WhereIf(args.ActiveStatus.HasValue, b => b.ActiveStatus == args.ActiveStatus)
            .WhereIf(args.LinkToAllPricePlans.HasValue, b => b.LinkToAllPricePlans == args.LinkToAllPricePlans)
            .WhereIf(args.RegionId.HasValue, b => b.Region.RegionId == args.RegionId)
            .WhereIf(!string.IsNullOrWhiteSpace(args.RegionName), b => b.Region.RegionName.Contains(args.RegionName!))
            .WhereIf(!string.IsNullOrWhiteSpace(args.CityName), b => b.Region.CityName.Contains(args.CityName!))
            .WhereIf(!string.IsNullOrWhiteSpace(args.StateName), b => b.Region.StateName.Contains(args.StateName!))
            .WhereIf(!string.IsNullOrWhiteSpace(args.CountryName), b => b.Region.CountryName.Contains(args.CountryName!))
            .WhereIf(args.InsuranceProviderId.HasValue,
                b => b.InsuranceProvider != null && b.InsuranceProvider.InsuranceProviderId == args.InsuranceProviderId)
            .WhereIf(!string.IsNullOrWhiteSpace(args.InsuranceProviderName),
                b => b.InsuranceProvider != null && b.InsuranceProvider.InsuranceProviderName!.Contains(args.InsuranceProviderName!))
            .WhereIf(args.CovergePlanId.HasValue, b => b.CoveragePlan != null && b.CoveragePlan.CoveragePlanId == args.CovergePlanId)
            .WhereIf(!string.IsNullOrWhiteSpace(args.CovergePlanName),
                b => b.CoveragePlan != null && b.CoveragePlan.CovreagePlanName!.Contains(args.CovergePlanName!))
            .WhereIf(args.TestingUnitIds is { Count: > 0 }, b => b.TestingUnits.Any(t => args.TestingUnitIds!.Contains(t.Id)))
            .WhereIf(args.HISLocationIds is { Count: > 0 }, b => b.HISLocations.Any(h => args.HISLocationIds!.Contains(h.Id))));
    }

    public Task<IQueryable<BranchEntity>> GetQueryableAsync() => BranchRepository.GetQueryableAsync();

    // The branch gets the next code, "BT1", "BT2", ...
    public async Task<Result<BranchEntity>> CreateAsync(BranchEntity branch)
    {
        // Reads every branch code into memory to find the highest number in use.
        var codes = await (await BranchRepository.GetQueryableAsync()).Select(b => b.BranchCode).ToListAsync();
        // A code counts by the number after its first two characters. A code of two characters or
        // fewer, or one whose tail does not parse, counts as 0, and no branches at all also gives
        // 0. Comparing parsed numbers rather than strings keeps BT10 above BT9. Example: BT1, BT9
        // and BTX give 9, so the new branch gets BT10.
        var last = codes.Select(c => c.Length > 2 && int.TryParse(c[2..], out var number) ? number : 0).DefaultIfEmpty(0).Max();
        branch.SetBranchCode("BT" + (last + 1));
        return Result.Ok(await BranchRepository.InsertAsync(branch));
    }

    public async Task<Result<BranchEntity>> UpdateAsync(BranchEntity branch, UpdateBranchArgs args)
    {
        // Update replaces every field from args, and a null provider or plan id clears that
        // default.
        branch.Update(args);
        return await SaveAndPublishUpdatedAsync(branch);
    }

    public async Task<Result<BranchEntity>> AddWorkingTimesAsync(BranchEntity branch, AddWorkingTimesToBranchArgs args)
    {
        // Replaces any earlier working times rather than adding to them.
        branch.SetWorkingTimes(args.WorkingTimes);
        return Result.Ok(await BranchRepository.UpdateAsync(branch));
    }

    public async Task<Result<BranchEntity>> RemoveWorkingTimesAsync(BranchEntity branch)
    {
        // An empty list clears every working time.
        branch.SetWorkingTimes(new List<(byte day, TimeSpan start, TimeSpan end)>());
        return Result.Ok(await BranchRepository.UpdateAsync(branch));
    }

    public async Task<Result<BranchEntity>> AddAdditionalInfoAsync(BranchEntity branch, AddAdditionalInfoToBranchArgs args)
    {
        // Replaces the whole additional info list with the entries in args.
        branch.SetAdditionalInfo(args.AdditionalInfo);
        return Result.Ok(await BranchRepository.UpdateAsync(branch));
    }

    public async Task<Result<BranchEntity>> RemoveAdditionalInfoAsync(BranchEntity branch)
    {
        branch.SetAdditionalInfo(new List<AdditionalInfoValueObjectArgs>());
        return Result.Ok(await BranchRepository.UpdateAsync(branch));
    }

    public Task<Result<BranchEntity>> ActivateBranchAsync(BranchEntity branch)
    {
        branch.SetActiveStatus(true);
        return SaveAndPublishUpdatedAsync(branch);
    }

    public Task<Result<BranchEntity>> DeactivateBranchAsync(BranchEntity branch)
    {
        branch.SetActiveStatus(false);
        return SaveAndPublishUpdatedAsync(branch);
    }

    public async Task<Result<BranchEntity>> AddCoveragePlansAsync(BranchEntity branch, AddCoveragePlansToBranchArgs args)
    {
        // Replaces the linked plans with exactly those in args, so any plan not listed is dropped.
        branch.SetCoveragePlans(args.CoveragePlans
            .Select(p => new BranchCoveragePlanValueObject(p.CoveragePlanId, p.CoveragePlanName, p.InsuranceProviderId, p.InsuranceProviderName))
            .ToList());
        return Result.Ok(await BranchRepository.UpdateAsync(branch));
    }

    // The plan is linked to the listed branches and taken off every other branch; the count is of the
    // branches that link it.
    public async Task<Result<int>> SyncCoveragePlanBranchesAsync(SyncCoveragePlanBranchesArgs args)
    {
        var linked = 0;
        // Walks every branch, because the plan may have to be taken off branches that are not in
        // the list.
        foreach (var branch in await BranchRepository.GetListAsync())
        {
            // Drops the plan first, so a listed branch that already had it ends with a single
            // entry that carries the new names at the end of its list.
            var coveragePlans = branch.CoveragePlans.Where(p => p.CoveragePlanId != args.CoveragePlanId).ToList();
            if (args.BranchIds.Contains(branch.Id))
            {
                coveragePlans.Add(new BranchCoveragePlanValueObject(args.CoveragePlanId, args.CoveragePlanName, args.InsuranceProviderId,
                    args.InsuranceProviderName));
                linked++;
            }
            else if (coveragePlans.Count == branch.CoveragePlans.Count)
            {
                // The branch is not listed and nothing was removed, so it is left untouched.
                continue;
            }

            // Reached for a listed branch or one that lost the plan. Example: plan P with
            // BranchIds {A}. A had P, so P is re-added and linked becomes 1. B had P, so it is
            // removed. C lacked P, so it is skipped. The result is 1.
            branch.SetCoveragePlans(coveragePlans);
        }

        return Result.Ok(linked);
    }

    /// <summary>
    /// Always limited to the given branch. The name filter is a substring match and applies only
    /// when it is not blank.
    /// </summary>
    public async Task<Result<IQueryable<BranchHISLocationsEntity>>> CreateHISLocationsFilteredQueryAsync(Guid branchId, string? hisLocationName) =>
        Result.Ok((await HISLocationRepository.GetQueryableAsync())
            .Where(h => h.BranchId == branchId)
            .WhereIf(!string.IsNullOrWhiteSpace(hisLocationName), h => h.HISLocationName.Contains(hisLocationName!)));

    // Saved at once, so the branch returned carries the location's new id.
    public async Task<Result<BranchEntity>> AddHisLocationAsync(BranchEntity branch, string hisLocationName, int priority)
    {
        branch.AddHISLocation(hisLocationName, priority);
        return Result.Ok(await BranchRepository.UpdateAsync(branch, autoSave: true));
    }

    public async Task<Result<BranchEntity>> UpdateBranchHISLocationAsync(BranchEntity branch, long hisLocationId, string hisLocationName, int priority)
    {
        // Searches only the locations loaded with this branch, so an id that belongs to another
        // branch is not found.
        var hisLocation = branch.HISLocations.FirstOrDefault(h => h.Id == hisLocationId);
        if (hisLocation == null)
        {
            // The result is a failure and nothing is saved.
            return NotFound("Branch HIS Location", hisLocationId);
        }

        hisLocation.Update(hisLocationName, priority);
        return Result.Ok(await BranchRepository.UpdateAsync(branch));
    }

    public async Task<Result<BranchEntity>> RemoveHISLocationAsync(BranchEntity branch, long hisLocationId)
    {
        // RemoveAll returns how many entries matched; zero means the id is not among this branch's
        // locations.
        if (branch.HISLocations.RemoveAll(h => h.Id == hisLocationId) == 0)
        {
            return NotFound("Branch HIS Location", hisLocationId);
        }

        return Result.Ok(await BranchRepository.UpdateAsync(branch));
    }

    /// <summary>
    /// Always limited to the given branch. The name filter is a substring match that applies only
    /// when it is not blank.
    /// </summary>
    public async Task<Result<IQueryable<BranchTestingUnitEntity>>> CreateTestingUnitsFilteredQueryAsync(Guid branchId, string? name) =>
        Result.Ok((await TestingUnitRepository.GetQueryableAsync())
            .Where(t => t.BranchId == branchId)
            .WhereIf(!string.IsNullOrWhiteSpace(name), t => t.Name.Contains(name!)));

    // Saved at once, so the unit and its users carry the unit's new id.
    public async Task<Result<BranchEntity>> AddTestingUnitAsync(Guid branchId, string name, Dictionary<Guid, string>? users)
    {
        // An unknown branchId throws from the repository instead of returning a failed result.
        var branch = await BranchRepository.GetAsync(branchId);
        var testingUnit = branch.AddTestingUnit(name, users);
        await BranchRepository.UpdateAsync(branch, autoSave: true);
        // The constructor built the user entries while the unit's Id was still its default, so
        // Update runs again after the save to copy the new id into each one.
        testingUnit.Update(name, users);
        return Result.Ok(branch);
    }

    public async Task<Result<BranchEntity>> UpdateTestingUnitAsync(Guid branchId, long testingUnitId, string name, Dictionary<Guid, string>? users)
    {
        var branch = await BranchRepository.GetAsync(branchId);
        // Only the testing units of this branch are searched.
        var testingUnit = branch.TestingUnits.FirstOrDefault(t => t.Id == testingUnitId);
        if (testingUnit == null)
        {
            return NotFound("Branch Testing Unit", testingUnitId);
        }

        // Replaces the name and the whole user list; null users leaves the unit with no users.
        testingUnit.Update(name, users);
        return Result.Ok(await BranchRepository.UpdateAsync(branch));
    }

    public async Task<Result<BranchEntity>> RemoveTestingUnitAsync(Guid branchId, long testingUnitId)
    {
        var branch = await BranchRepository.GetAsync(branchId);
        // A count of zero means the id is not among this branch's testing units.
        if (branch.TestingUnits.RemoveAll(t => t.Id == testingUnitId) == 0)
        {
            return NotFound("Branch Testing Unit", testingUnitId);
        }

        return Result.Ok(await BranchRepository.UpdateAsync(branch));
    }

    public async Task<Result<BranchEntity>> AddBranchUserAsync(Guid branchId, Guid userId, string userName)
    {
        var branch = await BranchRepository.GetAsync(branchId);
        // Any earlier entry for the same user is removed, so the user ends up last in the list.
        branch.AddUser(userId, userName);
        return Result.Ok(await BranchRepository.UpdateAsync(branch));
    }

    // Every branch in the region takes its new names.
    public async Task<Result> UpdateBranchRegionAsync(UpdateBranchRegionArgs args)
    {
        // Matches branches by region id only. If no branch is in the region, the result is still
        // Ok.
        foreach (var branch in await BranchRepository.GetListAsync(b => b.Region.RegionId == args.RegionId))
        {
            branch.SetRegionNames(args.RegionName, args.CityName, args.StateName, args.CountryName);
        }

        return Result.Ok();
    }

    public async Task<Result> UpdateAdditionalInfoAsync(Guid branchId, UpdateAdditionalInfoValueObjectArgs args)
    {
        // An unknown branch is a failed result, as for the other owners, so one stray field does not
        // stop a type change.
        var branch = await BranchRepository.FindAsync(branchId);
        if (branch == null)
        {
            return Result.Fail(Localizer["ErrorCode:Adminpanel:414", "Branch", $"Id: {branchId}"]);
        }

        // Only entries whose type id matches are changed, and their stored values stay.
        branch.UpdateAdditionalInfoType(args);
        return Result.Ok();
    }

    private async Task<Result<BranchEntity>> SaveAndPublishUpdatedAsync(BranchEntity branch)
    {
        await BranchRepository.UpdateAsync(branch);
        // A branch with no tenant sends Guid.Empty as its TenantId.
        await LocalEventBus.PublishAsync(new BranchUpdatedLocalEto
        {
            TenantId = branch.TenantId ?? Guid.Empty,
            BranchId = branch.Id,
            BranchCode = branch.BranchCode,
            BranchName = branch.Name,
            ActiveStatus = branch.ActiveStatus
        });
        return Result.Ok(branch);
    }

    /// <summary>
    /// Builds the failed result for a missing HIS location or testing unit from localized message
    /// key 414, the entity label and the id. Example: label "Branch Testing Unit" with id 12 gives
    /// "Id '12'".
    /// </summary>
    private Result<BranchEntity> NotFound(string entity, long id) =>
        Result.Fail<BranchEntity>(Localizer["ErrorCode:Adminpanel:414", entity, $"Id '{id}'"]);
}
