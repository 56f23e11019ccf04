/*
 * A domain service over the coverage plan repository. It looks plans up, builds filtered queries,
 * and creates, updates, deletes and toggles plans. When branches, currencies, price lists,
 * insurance providers or requirements forms change, it refreshes the copies of their data that
 * plans hold. Only GetByNameAsync returns a failed Result; an unknown id surfaces as an exception
 * from the repository instead. Update, single delete and bulk delete publish a local event after
 * the repository call, tagged with the plan's tenant, or Guid.Empty when it has none. The sync and
 * refresh methods change loaded plans in place and make no repository update call on them.
 */
using FluentResults;
using gardenor.lims.adminpanel.Args.CoveragePlan;
using gardenor.lims.adminpanel.LocalEventArgs.CoveragePlan;
using gardenor.lims.adminpanel.Localization;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.EventBus.Local;

namespace gardenor.lims.adminpanel.CoveragePlan;

/// <summary>
/// Keeps coverage plans; an update or a delete raises the local event that carries it on to the
/// plans' priced services.
/// </summary>
public class CoveragePlanManager : ICoveragePlanManager, ITransientDependency
{
    /// <summary>
    /// Source of all plans; queries taken from it stay deferred until a caller enumerates them.
    /// </summary>
    private readonly IRepository<CoveragePlanEntity, Guid> CoveragePlanRepository;
    /// <summary>
    /// Supplies the localized error text returned when no plan matches a name.
    /// </summary>
    private readonly IStringLocalizer<adminpanelResource> Localizer;
    /// <summary>
    /// Carries the update and delete events to in-process handlers.
    /// </summary>
    private readonly ILocalEventBus LocalEventBus;

    public CoveragePlanManager(IRepository<CoveragePlanEntity, Guid> coveragePlanRepository, IStringLocalizer<adminpanelResource> localizer,
        ILocalEventBus localEventBus)
    {
        CoveragePlanRepository = coveragePlanRepository;
        Localizer = localizer;
        LocalEventBus = localEventBus;
    }

    // An unknown id throws EntityNotFoundException from the repository.
    public async Task<Result<CoveragePlanEntity>> GetAsync(Guid id) => Result.Ok(await CoveragePlanRepository.GetAsync(id));

    /// <summary>
    /// Returns the first plan whose Name equals the given name exactly. On a miss it returns a
    /// failed Result, built from the ErrorCode:Adminpanel:414 text with the entity label and the
    /// searched name, instead of throwing.
    /// </summary>
    public async Task<Result<CoveragePlanEntity>> GetByNameAsync(string name)
    {
        var coveragePlan = await (await CoveragePlanRepository.GetQueryableAsync()).FirstOrDefaultAsync(p => p.Name == name);
        return coveragePlan == null
            ? Result.Fail<CoveragePlanEntity>(Localizer["ErrorCode:Adminpanel:414", "Coverage Plan", $"Name: {name}"])
            : Result.Ok(coveragePlan);
    }

    // Only the filters that are set apply.
    public async Task<Result<IQueryable<CoveragePlanEntity>>> CreateFilteredQuery(CoveragePlanCreateFilteredQueryArgs args)
    {
        var query = await CoveragePlanRepository.GetQueryableAsync();
        // Each WhereIf adds its predicate only when its condition holds, and the ones that apply
        // combine with AND. Name matches as a substring, so "Gold" also finds "Gold Plus". A null
        // or empty Ids list adds no filter; it does not match nothing.
        return Result.Ok(query
            .WhereIf(args.ProviderId.HasValue, p => p.InsuranceProvider.InsuranceProviderId == args.ProviderId)
            .WhereIf(!string.IsNullOrWhiteSpace(args.Name), p => p.Name.Contains(args.Name!))
            .WhereIf(args.Ids is { Count: > 0 }, p => args.Ids!.Contains(p.Id))
            .WhereIf(args.CurrencyId.HasValue, p => p.Currency.CurrencyId == args.CurrencyId));
    }

    // The plans that have a linked requirements form.
    public async Task<Result<IQueryable<CoveragePlanEntity>>> CreateFilteredQueryForLinkedRequirementsAsync(CoveragePlanCreateFilteredQueryArgs args) =>
        Result.Ok((await CreateFilteredQuery(args)).Value.Where(p => p.LinkedRequirementsForm != null));

    // The log is stored with its plan, so it is queried in memory.
    public async Task<Result<IQueryable<CoveragePlanLogValueObject>>> GetCoveragePlanLogListByCoveragePlanIdAsync(Guid coveragePlanId) =>
        Result.Ok((await CoveragePlanRepository.GetAsync(coveragePlanId)).CoveragePlanLogs.AsQueryable());

    /// <summary>
    /// Filters by provider alone and returns Ok even when no plan matches.
    /// </summary>
    public async Task<Result<IQueryable<CoveragePlanEntity>>> GetQueryableByProviderIdAsync(Guid providerId) =>
        Result.Ok((await CoveragePlanRepository.GetQueryableAsync()).Where(p => p.InsuranceProvider.InsuranceProviderId == providerId));

    /// <summary>
    /// Returns the plain repository query with no Result wrapper.
    /// </summary>
    public Task<IQueryable<CoveragePlanEntity>> GetQueryableAsync() => CoveragePlanRepository.GetQueryableAsync();

    /// <summary>
    /// Hands the list to SetAllowedBranches and saves nothing, so the caller must persist the plan.
    /// </summary>
    public Result<CoveragePlanEntity> AddCoveragePlanBranchesList(CoveragePlanEntity coveragePlan, List<CoveragePlanBranchValueObject> branches)
    {
        coveragePlan.SetAllowedBranches(branches);
        return Result.Ok(coveragePlan);
    }

    /// <summary>
    /// Inserts the plan as given; nothing here checks the name or code for duplicates.
    /// </summary>
    public async Task<Result<CoveragePlanEntity>> CreateAsync(CoveragePlanEntity coveragePlan) =>
        Result.Ok(await CoveragePlanRepository.InsertAsync(coveragePlan));

    // The local event copies the plan's new code, name and lock to its priced services.
    public async Task<Result<CoveragePlanEntity>> UpdateAsync(CoveragePlanEntity coveragePlan, UpdateCoveragePlanArgs args)
    {
        // The args are applied before the save, so the stored plan and the event that follows both
        // see the new values.
        coveragePlan.Update(args);
        await CoveragePlanRepository.UpdateAsync(coveragePlan);
        // The event carries only the tenant and the plan id; handlers must load anything else they
        // need.
        await LocalEventBus.PublishAsync(new CoveragePlanUpdatedEto { TenantId = coveragePlan.TenantId ?? Guid.Empty, CoveragePlanId = coveragePlan.Id });
        return Result.Ok(coveragePlan);
    }

    // The local event removes the plan's priced services.
    public async Task<Result> DeleteAsync(Guid id)
    {
        // Loading first makes an unknown id throw before any delete or event. It also supplies the
        // tenant for the event.
        var coveragePlan = await CoveragePlanRepository.GetAsync(id);
        await CoveragePlanRepository.DeleteAsync(coveragePlan);
        await LocalEventBus.PublishAsync(new CoveragePlanDeletedEto { TenantId = coveragePlan.TenantId ?? Guid.Empty, CoveragePlanId = id });
        return Result.Ok();
    }

    public async Task<Result> DeleteManyAsync(List<Guid> ids)
    {
        // Ids with no matching plan are skipped; if none match, nothing is deleted and no event is
        // published.
        var coveragePlans = await CoveragePlanRepository.GetListAsync(p => ids.Contains(p.Id));
        if (coveragePlans.Count == 0)
        {
            return Result.Ok();
        }

        foreach (var coveragePlan in coveragePlans)
        {
            // Each plan is deleted with its own call, and one event then covers them all.
            await CoveragePlanRepository.DeleteAsync(coveragePlan);
        }

        // TenantId is taken from the first plan found, and CoveragePlanIds lists every deleted
        // plan.
        await LocalEventBus.PublishAsync(new CoveragePlanManyDeletedEto
        {
            TenantId = coveragePlans[0].TenantId ?? Guid.Empty,
            CoveragePlanIds = coveragePlans.Select(p => p.Id).ToList()
        });
        return Result.Ok();
    }

    public async Task<Result<CoveragePlanEntity>> ToggleCoveragePlanActivationAsync(Guid id, bool isActive)
    {
        var coveragePlan = await CoveragePlanRepository.GetAsync(id);
        // Unlike UpdateAsync, an activation change publishes no event and adds no log.
        coveragePlan.SetActive(isActive);
        return Result.Ok(await CoveragePlanRepository.UpdateAsync(coveragePlan));
    }

    public Result AddCoveragePlanLog(CoveragePlanEntity coveragePlan, CoveragePlanLogValueObject log)
    {
        // Appends to the plan in memory only; the entry persists when the caller saves the plan.
        coveragePlan.AddLog(log);
        return Result.Ok();
    }

    // The branch is added to the listed plans that lack it and taken off every other plan.
    public async Task<Result> SyncBranchAllowedCoveragePlansAsync(SyncBranchAllowedCoveragePlansArgs args)
    {
        // Every plan is loaded, not only the listed ones, because an unlisted plan may still hold
        // the branch and must lose it.
        foreach (var coveragePlan in await CoveragePlanRepository.GetListAsync())
        {
            var allowed = args.CoveragePlanIds.Contains(coveragePlan.Id);
            // The branch is dropped first, so an allowed plan gets one fresh entry with the
            // current code, name and active flag, not a second one.
            var branches = coveragePlan.AllowedBranches.Where(b => b.BranchId != args.BranchId).ToList();
            if (allowed)
            {
                branches.Add(new CoveragePlanBranchValueObject(coveragePlan.Id, coveragePlan.Code, args.BranchId, args.BranchCode, args.BranchName,
                    args.BranchActive));
            }

            // An allowed plan is always written, since its entry is rebuilt. An unlisted plan is
            // written only if removing the branch shortened its list. Example: plan A, listed and
            // already holding the branch, gets the entry replaced. Plan B, unlisted and never
            // holding it, is left untouched.
            if (allowed || branches.Count != coveragePlan.AllowedBranches.Count)
            {
                coveragePlan.SetAllowedBranches(branches);
            }
        }

        return Result.Ok();
    }

    public async Task<Result> UpdateCoveragePlanBranchValueObject(Guid branchId, string branchCode, string branchName, bool branchActive)
    {
        // Only plans that hold the branch are loaded; SetBranch gives each one the new code, name
        // and active flag.
        foreach (var coveragePlan in await CoveragePlanRepository.GetListAsync(p => p.AllowedBranches.Any(b => b.BranchId == branchId)))
        {
            coveragePlan.SetBranch(branchId, branchCode, branchName, branchActive);
        }

        return Result.Ok();
    }

    public async Task<Result> UpdateCoveragePlanCurrencyAsync(Guid currencyId, string currencyCode, string currencyName)
    {
        // Refreshes the copied currency code and name on each plan that uses this currency.
        foreach (var coveragePlan in await CoveragePlanRepository.GetListAsync(p => p.Currency.CurrencyId == currencyId))
        {
            coveragePlan.SetCurrency(currencyCode, currencyName);
        }

        return Result.Ok();
    }

    public async Task<Result> UpdateCoveragePlanPriceListsAsync(Guid mainPriceListId, string mainPriceListCode, string mainPriceListName)
    {
        // A plan matches when its parent, complementary or last complementary slot uses the list;
        // each slot is checked for null before its id is read.
        foreach (var coveragePlan in await CoveragePlanRepository.GetListAsync(p =>
                     (p.ParentCoveragePlan != null && p.ParentCoveragePlan.PriceListId == mainPriceListId)
                     || (p.ComplementaryCoveragePlan != null && p.ComplementaryCoveragePlan.PriceListId == mainPriceListId)
                     || (p.LastComplementaryCoveragePlan != null && p.LastComplementaryCoveragePlan.PriceListId == mainPriceListId)))
        {
            coveragePlan.SetPriceListName(mainPriceListId, mainPriceListCode, mainPriceListName);
        }

        return Result.Ok();
    }

    public async Task<Result> UpdateCoveragePlanInsuranceProviderAsync(Guid insuranceProviderId, string insuranceProviderCode,
        string insuranceProviderName)
    {
        // Refreshes the copied provider code and name; the provider id stays as it is.
        foreach (var coveragePlan in await CoveragePlanRepository.GetListAsync(p => p.InsuranceProvider.InsuranceProviderId == insuranceProviderId))
        {
            coveragePlan.SetInsuranceProvider(insuranceProviderCode, insuranceProviderName);
        }

        return Result.Ok();
    }

    // Plans whose form was chosen apart from their provider's keep it.
    public async Task<Result> UpdateCoveragePlanLinkedRequirementsFormAsync(Guid insuranceProviderId, Guid? linkedRequirementsFormId,
        string? linkedRequirementsFormName)
    {
        // The form id and name go to SetLinkedRequirementsForm as given, nulls included.
        foreach (var coveragePlan in await CoveragePlanRepository.GetListAsync(p =>
                     p.InsuranceProvider.InsuranceProviderId == insuranceProviderId && !p.LinkedRequirementsFormOverriden))
        {
            coveragePlan.SetLinkedRequirementsForm(linkedRequirementsFormId, linkedRequirementsFormName);
        }

        return Result.Ok();
    }
}
