/*
 * Domain contract for coverage plan priced services, implemented by CoveragePlanServiceManager. It
 * covers plain reads and queries, single and bulk writes for one plan, refreshes of the copied
 * plan, service and price list data, and price changes driven by a main price list. Writes return
 * FluentResults values instead of DTOs.
 */
using FluentResults;
using gardenor.lims.adminpanel.Args.CoveragePlanService;
using gardenor.lims.adminpanel.Enums;

namespace gardenor.lims.adminpanel.CoveragePlanService;

public interface ICoveragePlanServiceManager
{
    /// <summary>
    /// Throws rather than returning a failed result when the id is unknown.
    /// </summary>
    Task<Result<CoveragePlanServiceEntity>> GetAsync(Guid id);

    Task<IQueryable<CoveragePlanServiceEntity>> GetQueryableAsync();

    Task<Result<IQueryable<CoveragePlanServiceEntity>>> CreateFilteredQuery(CoveragePlanServiceCreateFilteredQueryArgs args);

    Task<Result<CoveragePlanServiceEntity>> CreateAsync(CoveragePlanServiceEntity coveragePlanService);

    Task<Result<CoveragePlanServiceEntity>> UpdateAsync(CoveragePlanServiceEntity coveragePlanService, UpdateCoveragePlanServiceArgs args);

    Task<Result> DeleteManyAsync(Guid coveragePlanId, List<Guid> ids);

    /// <summary>
    /// The parameter order is list then plan id, the reverse of
    /// UpdateManyCoveragePlanServicesAsync.
    /// </summary>
    Task<Result> CreateManyAsync(List<CoveragePlanServiceEntity> coveragePlanServices, Guid coveragePlanId);

    Task<Result> UpdateManyCoveragePlanServicesAsync(Guid coveragePlanId, List<CoveragePlanServiceEntity> coveragePlanServices,
        CoveragePlanServiceAction action);

    Task<Result> UpdateCoveragePlanValueObjectAsync(CreateUpdateCoveragePlanValueObjectArgs args);

    Task<Result> DeleteCoveragePlanServicesAsync(IReadOnlyCollection<Guid> coveragePlanIds);

    /// <summary>
    /// Both bulk methods write without publishing log events.
    /// </summary>
    Task<Result> BulkDeleteAsync(List<CoveragePlanServiceEntity> coveragePlanServices, List<Guid> coveragePlanIds);

    Task<Result> BulkInsertAsync(List<CoveragePlanServiceEntity> coveragePlanServices, List<Guid> coveragePlanIds);

    Task<Result> CoveragePlanServicesUpdateDataAsync(CreateUpdateCoveragePlanServiceValueObjectArgs args);

    Task<Result> UpdateCoveragePlanPriceListsAsync(Guid mainPriceListId, string mainPriceListCode, string mainPriceListName);

    Task<Result> AddPriceListServiceAsync(List<CreateCoveragePlanServiceArgs> args);

    /// <summary>
    /// Takes the list price before the list discount; plans with LockSynchronization are skipped.
    /// </summary>
    Task<Result> UpdateCoveragePlanPriceListServicePriceAsync(Guid mainPriceListId, Guid serviceId, decimal servicePrice);

    Task<Result> DeleteCoveragePlanPriceListServiceAsync(Guid mainPriceListId, Guid serviceId);

    /// <summary>
    /// Percentages are whole numbers: 10 means ten percent.
    /// </summary>
    Task<Result> RaiseMainPriceListServicesPriceAsync(Guid mainPriceListId, decimal raisePercentage);

    Task<Result> DiscountMainPriceListServicesPriceAsync(Guid mainPriceListId, decimal discountPercentage);
}
