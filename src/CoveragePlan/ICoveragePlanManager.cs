/*
 * The contract the application layer calls for coverage plans, implemented by CoveragePlanManager.
 * Every member returns a FluentResults Result except GetQueryableAsync, which returns the plain
 * query. The two synchronous Add methods change the given entity in memory and save nothing. The
 * bulk Update methods that take no plan refresh copied data on each plan tied to one branch,
 * currency, price list, insurance provider or provider form.
 */
using FluentResults;
using gardenor.lims.adminpanel.Args.CoveragePlan;

namespace gardenor.lims.adminpanel.CoveragePlan;

public interface ICoveragePlanManager
{
    Task<Result<CoveragePlanEntity>> GetAsync(Guid id);

    Task<Result<CoveragePlanEntity>> GetByNameAsync(string name);

    Task<Result<IQueryable<CoveragePlanEntity>>> CreateFilteredQuery(CoveragePlanCreateFilteredQueryArgs args);

    Task<Result<IQueryable<CoveragePlanEntity>>> CreateFilteredQueryForLinkedRequirementsAsync(CoveragePlanCreateFilteredQueryArgs args);

    Task<Result<IQueryable<CoveragePlanLogValueObject>>> GetCoveragePlanLogListByCoveragePlanIdAsync(Guid coveragePlanId);

    Task<Result<IQueryable<CoveragePlanEntity>>> GetQueryableByProviderIdAsync(Guid providerId);

    Task<IQueryable<CoveragePlanEntity>> GetQueryableAsync();

    /// <summary>
    /// The caller must save the plan afterwards for the branches to persist.
    /// </summary>
    Result<CoveragePlanEntity> AddCoveragePlanBranchesList(CoveragePlanEntity coveragePlan, List<CoveragePlanBranchValueObject> branches);

    Task<Result<CoveragePlanEntity>> CreateAsync(CoveragePlanEntity coveragePlan);

    /// <summary>
    /// Applies the args to the plan, saves it and then raises the local update event, in that
    /// order.
    /// </summary>
    Task<Result<CoveragePlanEntity>> UpdateAsync(CoveragePlanEntity coveragePlan, UpdateCoveragePlanArgs args);

    Task<Result> DeleteAsync(Guid id);

    /// <summary>
    /// Ids that match no plan are ignored rather than reported.
    /// </summary>
    Task<Result> DeleteManyAsync(List<Guid> ids);

    Task<Result<CoveragePlanEntity>> ToggleCoveragePlanActivationAsync(Guid id, bool isActive);

    Result AddCoveragePlanLog(CoveragePlanEntity coveragePlan, CoveragePlanLogValueObject log);

    Task<Result> SyncBranchAllowedCoveragePlansAsync(SyncBranchAllowedCoveragePlansArgs args);

    Task<Result> UpdateCoveragePlanBranchValueObject(Guid branchId, string branchCode, string branchName, bool branchActive);

    Task<Result> UpdateCoveragePlanCurrencyAsync(Guid currencyId, string currencyCode, string currencyName);

    Task<Result> UpdateCoveragePlanPriceListsAsync(Guid mainPriceListId, string mainPriceListCode, string mainPriceListName);

    Task<Result> UpdateCoveragePlanInsuranceProviderAsync(Guid insuranceProviderId, string insuranceProviderCode, string insuranceProviderName);

    Task<Result> UpdateCoveragePlanLinkedRequirementsFormAsync(Guid insuranceProviderId, Guid? linkedRequirementsFormId,
        string? linkedRequirementsFormName);
}
