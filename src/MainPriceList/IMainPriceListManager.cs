/*
 * Declares the domain operations behind main price lists, answering in FluentResults. They cover
 * lookups by id or name, a query filtered by optional code, name and active status, one list's log
 * as a query, and the writes.
 */
using FluentResults;

namespace gardenor.lims.adminpanel.MainPriceList;

public interface IMainPriceListManager
{
    Task<Result<MainPriceListEntity>> GetAsync(Guid id);

    Task<Result<MainPriceListEntity>> GetMainPriceListByNameAsync(string name);

    Task<Result<IQueryable<MainPriceListEntity>>> CreateFilteredQuery(string? code, string? name, bool? activeStatus);

    Task<IQueryable<MainPriceListEntity>> GetQueryableAsync();

    Task<Result<IQueryable<MainPriceListLogValueObject>>> GetMainPriceListLogListByMainPriceListIdAsync(Guid mainPriceListId);

    Task<Result<MainPriceListEntity>> CreateAsync(MainPriceListEntity mainPriceList);

    /// <summary>
    /// Only name and note change here; status changes go through the activate and deactivate
    /// methods.
    /// </summary>
    Task<Result<MainPriceListEntity>> UpdateAsync(MainPriceListEntity mainPriceList, string name, string note);

    Task<Result> DeactivateMainPriceListAsync(MainPriceListEntity mainPriceList);

    Task<Result> ActivateMainPriceListAsync(MainPriceListEntity mainPriceList);

    Task<Result> DeleteAsync(Guid id);

    Result AddMainPriceListLog(MainPriceListEntity mainPriceList, MainPriceListLogValueObject log);
}
