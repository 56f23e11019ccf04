using FluentResults;
using gardenor.lims.adminpanel.Args.CoveragePlanService;

namespace gardenor.lims.adminpanel.CoveragePlanService;

public interface ICoveragePlanServiceManager
{
    Task<IQueryable<CoveragePlanServiceEntity>> GetQueryableAsync();

    Task<Result> CoveragePlanServicesUpdateDataAsync(CreateUpdateCoveragePlanServiceValueObjectArgs args);

    Task<Result> UpdateCoveragePlanPriceListsAsync(Guid mainPriceListId, string mainPriceListCode, string mainPriceListName);

    Task<Result> AddPriceListServiceAsync(List<CreateCoveragePlanServiceArgs> args);

    Task<Result> UpdateCoveragePlanPriceListServicePriceAsync(Guid mainPriceListId, Guid serviceId, decimal servicePrice);

    Task<Result> DeleteCoveragePlanPriceListServiceAsync(Guid mainPriceListId, Guid serviceId);

    Task<Result> RaiseMainPriceListServicesPriceAsync(Guid mainPriceListId, decimal raisePercentage);

    Task<Result> DiscountMainPriceListServicesPriceAsync(Guid mainPriceListId, decimal discountPercentage);
}
