/*
 * Manages main price lists: it finds them by id or name, builds filtered queries, and creates,
 * renames, activates, deactivates and deletes them, and it appends log entries. Each priced
 * service holds a copy of its list's code, name and status. Every rename or status change
 * therefore also rewrites those copies through UpdatePricedServicesAsync, and a rename also
 * publishes MainPriceListUpdatedLocalEto. Results come back as FluentResults; the name lookup is
 * the only method here that returns a failure instead of succeeding or throwing.
 */
using FluentResults;
using gardenor.lims.adminpanel.LocalEventArgs.MainPriceList;
using gardenor.lims.adminpanel.Localization;
using gardenor.lims.adminpanel.MainPriceListService;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.EventBus.Local;

namespace gardenor.lims.adminpanel.MainPriceList;

public class MainPriceListManager : IMainPriceListManager, ITransientDependency
{
    private readonly IRepository<MainPriceListEntity, Guid> MainPriceListRepository;
    /// <summary>
    /// This repository is used only to rewrite the copies of a list that its priced services hold.
    /// </summary>
    private readonly IRepository<MainPriceListServiceEntity, Guid> MainPriceListServiceRepository;
    private readonly IStringLocalizer<adminpanelResource> Localizer;
    private readonly ILocalEventBus LocalEventBus;

    public MainPriceListManager(IRepository<MainPriceListEntity, Guid> mainPriceListRepository,
        IRepository<MainPriceListServiceEntity, Guid> mainPriceListServiceRepository, IStringLocalizer<adminpanelResource> localizer,
        ILocalEventBus localEventBus)
    {
        MainPriceListRepository = mainPriceListRepository;
        MainPriceListServiceRepository = mainPriceListServiceRepository;
        Localizer = localizer;
        LocalEventBus = localEventBus;
    }

    // An unknown id throws EntityNotFoundException from the repository.
    public async Task<Result<MainPriceListEntity>> GetAsync(Guid id) => Result.Ok(await MainPriceListRepository.GetAsync(id));

    // A failure when no list has the name: the Excel upload returns it as its result.
    public async Task<Result<MainPriceListEntity>> GetMainPriceListByNameAsync(string name)
    {
        var query = await MainPriceListRepository.GetQueryableAsync();
        // If several lists share a name, whichever the query yields first is returned.
        var mainPriceList = await query.FirstOrDefaultAsync(m => m.Name == name);
        return mainPriceList == null
            ? Result.Fail<MainPriceListEntity>(Localizer["ErrorCode:Adminpanel:414", "Main price list", $"Name: {name}"])
            : Result.Ok(mainPriceList);
    }

    // Only the filters that are set apply.
    public async Task<Result<IQueryable<MainPriceListEntity>>> CreateFilteredQuery(string? code, string? name, bool? activeStatus)
    {
        var query = await MainPriceListRepository.GetQueryableAsync();
        // Contains is a substring match, so code "AB" keeps both "XAB1" and "AB2". A blank or
        // whitespace-only filter is skipped, so every list stays in the result.
        return Result.Ok(query
            .WhereIf(!string.IsNullOrWhiteSpace(code), m => m.Code.Contains(code!))
            .WhereIf(!string.IsNullOrWhiteSpace(name), m => m.Name.Contains(name!))
            .WhereIf(activeStatus.HasValue, m => m.ActiveStatus == activeStatus));
    }

    public Task<IQueryable<MainPriceListEntity>> GetQueryableAsync() => MainPriceListRepository.GetQueryableAsync();

    // The log is stored with its list, so it is queried in memory.
    public async Task<Result<IQueryable<MainPriceListLogValueObject>>> GetMainPriceListLogListByMainPriceListIdAsync(Guid mainPriceListId)
    {
        // An unknown id throws before any log entry is read.
        var mainPriceList = await MainPriceListRepository.GetAsync(mainPriceListId);
        // Any paging or sorting applied to this queryable runs over the loaded entries in memory.
        return Result.Ok(mainPriceList.MainPriceListLogs.AsQueryable());
    }

    public async Task<Result<MainPriceListEntity>> CreateAsync(MainPriceListEntity mainPriceList) =>
        Result.Ok(await MainPriceListRepository.InsertAsync(mainPriceList));

    // The local event carries the new name on to the coverage plans that take prices from the list.
    public async Task<Result<MainPriceListEntity>> UpdateAsync(MainPriceListEntity mainPriceList, string name, string note)
    {
        // A rename leaves the code and the active status as they are.
        mainPriceList.Update(name, note);
        await MainPriceListRepository.UpdateAsync(mainPriceList);
        // The copies are rewritten after the list itself changes, so they take the new name, and
        // the event is published only after that.
        await UpdatePricedServicesAsync(mainPriceList);
        await LocalEventBus.PublishAsync(new MainPriceListUpdatedLocalEto
        {
            TenantId = mainPriceList.TenantId ?? Guid.Empty,
            MainPriceListId = mainPriceList.Id,
            MainPriceListCode = mainPriceList.Code,
            MainPriceListName = mainPriceList.Name
        });
        return Result.Ok(mainPriceList);
    }

    /// <summary>
    /// Deactivation and activation also rewrite the priced services' copies, but neither publishes
    /// an event.
    /// </summary>
    public Task<Result> DeactivateMainPriceListAsync(MainPriceListEntity mainPriceList) => SetActiveStatusAsync(mainPriceList, false);

    public Task<Result> ActivateMainPriceListAsync(MainPriceListEntity mainPriceList) => SetActiveStatusAsync(mainPriceList, true);

    public async Task<Result> DeleteAsync(Guid id)
    {
        // Only the list row is deleted here; its priced services are left as they are.
        await MainPriceListRepository.DeleteAsync(id);
        return Result.Ok();
    }

    public Result AddMainPriceListLog(MainPriceListEntity mainPriceList, MainPriceListLogValueObject log)
    {
        // No repository call is made here, so the entry is stored only when the list itself is
        // saved.
        mainPriceList.AddLog(log);
        return Result.Ok();
    }

    private async Task<Result> SetActiveStatusAsync(MainPriceListEntity mainPriceList, bool activeStatus)
    {
        mainPriceList.SetActiveStatus(activeStatus);
        await MainPriceListRepository.UpdateAsync(mainPriceList);
        await UpdatePricedServicesAsync(mainPriceList);
        return Result.Ok();
    }

    // The list's priced services keep a copy of its code, name and status: the export names the list
    // by that copy, and the upload finds the list by name.
    private async Task UpdatePricedServicesAsync(MainPriceListEntity mainPriceList)
    {
        // Each priced service whose copied list id matches gets all three values, even when only
        // the name or only the status changed; a list with no priced services leaves the loop
        // empty.
        foreach (var pricedService in await MainPriceListServiceRepository.GetListAsync(s => s.MainPriceList.Id == mainPriceList.Id))
        {
            pricedService.SetMainPriceList(mainPriceList.Code, mainPriceList.Name, mainPriceList.ActiveStatus);
        }
    }
}
