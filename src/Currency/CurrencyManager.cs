/*
 * Domain operations on currencies over one repository. The lookups and the filtered query hand
 * entities and queries to callers for mapping. UpdateAsync saves and then publishes
 * CurrencyUpdatedEto on the local event bus, while create and delete publish nothing.
 */
using FluentResults;
using gardenor.lims.adminpanel.Args.Currency;
using gardenor.lims.adminpanel.LocalEventArgs.Currency;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.EventBus.Local;

namespace gardenor.lims.adminpanel.Currency;

public class CurrencyManager : ICurrencyManager, ITransientDependency
{
    private readonly IRepository<CurrencyEntity, Guid> CurrencyRepository;
    private readonly ILocalEventBus LocalEventBus;

    public CurrencyManager(IRepository<CurrencyEntity, Guid> currencyRepository, ILocalEventBus localEventBus)
    {
        CurrencyRepository = currencyRepository;
        LocalEventBus = localEventBus;
    }

    // An unknown id throws EntityNotFoundException from the repository.
    public async Task<Result<CurrencyEntity>> GetAsync(Guid id) => Result.Ok(await CurrencyRepository.GetAsync(id));

    // Only the filters that are set apply.
    public async Task<Result<IQueryable<CurrencyEntity>>> CreateFilteredQuery(CurrencyCreateFilteredQueryArgs args)
    {
        var query = await CurrencyRepository.GetQueryableAsync();
        // The string filters are substring matches that apply only when not blank; the flags
        // compare exactly when given.
        return Result.Ok(query
            .WhereIf(!string.IsNullOrWhiteSpace(args.Code), c => c.Code.Contains(args.Code!))
            .WhereIf(!string.IsNullOrWhiteSpace(args.Name), c => c.Name.Contains(args.Name!))
            .WhereIf(!string.IsNullOrWhiteSpace(args.Description), c => c.Description.Contains(args.Description!))
            .WhereIf(args.IsActive.HasValue, c => c.IsActive == args.IsActive)
            .WhereIf(args.IsDefault.HasValue, c => c.IsDefault == args.IsDefault));
    }

    public Task<IQueryable<CurrencyEntity>> GetQueryableAsync() => CurrencyRepository.GetQueryableAsync();

    /// <summary>
    /// Returns the entity that the repository gives back from the insert.
    /// </summary>
    public async Task<Result<CurrencyEntity>> CreateAsync(CurrencyEntity currency) =>
        Result.Ok(await CurrencyRepository.InsertAsync(currency));

    // The local event carries the new code and name on to the coverage plans in this currency.
    public async Task<Result<CurrencyEntity>> UpdateAsync(CurrencyEntity currency, UpdateCurrencyArgs args)
    {
        // Update overwrites every field before the save, and the event follows the save.
        currency.Update(args);
        await CurrencyRepository.UpdateAsync(currency);
        // A currency without a tenant sends Guid.Empty as the tenant; the event carries only the
        // id, not the changed values.
        await LocalEventBus.PublishAsync(new CurrencyUpdatedEto
        {
            TenantId = currency.TenantId ?? Guid.Empty,
            CurrencyId = currency.Id
        });
        return Result.Ok(currency);
    }

    public async Task<Result> DeleteAsync(Guid id)
    {
        // Deletes by id and publishes no event, unlike UpdateAsync.
        await CurrencyRepository.DeleteAsync(id);
        return Result.Ok();
    }
}
