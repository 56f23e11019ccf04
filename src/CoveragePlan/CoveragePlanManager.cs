using FluentResults;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories;

namespace gardenor.lims.adminpanel.CoveragePlan;

public class CoveragePlanManager : ICoveragePlanManager, ITransientDependency
{
    private readonly IRepository<CoveragePlanEntity, Guid> CoveragePlanRepository;

    public CoveragePlanManager(IRepository<CoveragePlanEntity, Guid> coveragePlanRepository)
    {
        CoveragePlanRepository = coveragePlanRepository;
    }

    // An unknown id throws EntityNotFoundException from the repository.
    public async Task<Result<CoveragePlanEntity>> GetAsync(Guid id) => Result.Ok(await CoveragePlanRepository.GetAsync(id));

    public Task<IQueryable<CoveragePlanEntity>> GetQueryableAsync() => CoveragePlanRepository.GetQueryableAsync();

    public Result AddCoveragePlanLog(CoveragePlanEntity coveragePlan, CoveragePlanLogValueObject log)
    {
        coveragePlan.AddLog(log);
        return Result.Ok();
    }

    public async Task<Result> UpdateCoveragePlanCurrencyAsync(Guid currencyId, string currencyCode, string currencyName)
    {
        foreach (var coveragePlan in await CoveragePlanRepository.GetListAsync(p => p.Currency.CurrencyId == currencyId))
        {
            coveragePlan.SetCurrency(currencyCode, currencyName);
        }

        return Result.Ok();
    }

    public async Task<Result> UpdateCoveragePlanPriceListsAsync(Guid mainPriceListId, string mainPriceListCode, string mainPriceListName)
    {
        foreach (var coveragePlan in await CoveragePlanRepository.GetListAsync(p =>
                     (p.ParentCoveragePlan != null && p.ParentCoveragePlan.PriceListId == mainPriceListId)
                     || (p.ComplementaryCoveragePlan != null && p.ComplementaryCoveragePlan.PriceListId == mainPriceListId)
                     || (p.LastComplementaryCoveragePlan != null && p.LastComplementaryCoveragePlan.PriceListId == mainPriceListId)))
        {
            coveragePlan.SetPriceListName(mainPriceListId, mainPriceListCode, mainPriceListName);
        }

        return Result.Ok();
    }
}
