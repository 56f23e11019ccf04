/*
 * Domain contract for currencies, implemented by CurrencyManager: a lookup by id, a filtered and a
 * raw query, then create, update and delete, each returning a FluentResults value.
 */
using FluentResults;
using gardenor.lims.adminpanel.Args.Currency;

namespace gardenor.lims.adminpanel.Currency;

public interface ICurrencyManager
{
    Task<Result<CurrencyEntity>> GetAsync(Guid id);

    Task<Result<IQueryable<CurrencyEntity>>> CreateFilteredQuery(CurrencyCreateFilteredQueryArgs args);

    Task<IQueryable<CurrencyEntity>> GetQueryableAsync();

    Task<Result<CurrencyEntity>> CreateAsync(CurrencyEntity currency);

    Task<Result<CurrencyEntity>> UpdateAsync(CurrencyEntity currency, UpdateCurrencyArgs args);

    Task<Result> DeleteAsync(Guid id);
}
