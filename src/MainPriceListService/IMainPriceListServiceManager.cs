/*
 * Domain operations on priced services. Outcomes are returned as FluentResults, so a failure such
 * as adding a duplicate service comes back as a result rather than an exception.
 */
using FluentResults;
using gardenor.lims.adminpanel.Args.MainPriceListService;

namespace gardenor.lims.adminpanel.MainPriceListService;

public interface IMainPriceListServiceManager
{
    Task<Result<MainPriceListServiceEntity>> GetAsync(Guid id);

    /// <summary>
    /// The args select one list and may narrow the result by service fields, price range and flags.
    /// </summary>
    Task<Result<IQueryable<MainPriceListServiceEntity>>> GetQueryableByMainPriceListIdAsync(MainPriceListServiceCreateFilteredQueryArgs args);

    Task<IQueryable<MainPriceListServiceEntity>> GetQueryableAsync();

    Task<Result<MainPriceListServiceEntity>> CreateAsync(MainPriceListServiceEntity mainPriceListService);

    Task<Result<MainPriceListServiceEntity>> UpdateServicePriceAsync(Guid id, decimal newPrice);

    Task<Result> RaiseMainPriceListServicesPriceAsync(Guid mainPriceListId, decimal raisePercentage);

    Task<Result> DiscountMainPriceListServicesPriceAsync(Guid mainPriceListId, decimal discountPercentage);

    Task<Result> DeleteAsync(Guid id);

    Task<Result> UpdateManyMainPriceServicesAsync(Guid mainPriceListId, List<MainPriceListServiceEntity> mainPriceListServices);

    /// <summary>
    /// This works by service id across every list, unlike DeleteAsync, which takes a priced
    /// service's own id.
    /// </summary>
    Task<Result> DeleteMainPriceListsServiceAsync(Guid serviceId);

    /// <summary>
    /// Refreshes the copy of one service that every list pricing it holds.
    /// </summary>
    Task<Result> UpdateMainPriceListsServiceAsync(UpdateServiceValueObjectArgs args);
}
