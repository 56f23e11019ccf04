using FluentResults;

namespace gardenor.lims.adminpanel.CoveragePlan;

public interface ICoveragePlanManager
{
    Task<Result<CoveragePlanEntity>> GetAsync(Guid id);

    Task<IQueryable<CoveragePlanEntity>> GetQueryableAsync();

    Result AddCoveragePlanLog(CoveragePlanEntity coveragePlan, CoveragePlanLogValueObject log);

    Task<Result> UpdateCoveragePlanCurrencyAsync(Guid currencyId, string currencyCode, string currencyName);

    Task<Result> UpdateCoveragePlanPriceListsAsync(Guid mainPriceListId, string mainPriceListCode, string mainPriceListName);
}
