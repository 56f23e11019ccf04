/*
 * Manages the services priced on coverage plans: plain reads and writes, bulk saves for one plan,
 * and refreshes of the plan, service and price list data that each row copies. It also pushes
 * price changes from a main price list. Those changes pick rows through GetSynchronizedAsync, then
 * recompute prices with SetPrices or a fixed factor. Most single changes end in
 * PublishActionDoneAsync, which stamps the tenant and user on the log event; the bulk methods and
 * the copy refreshes publish none. Methods that only change loaded entities call no repository
 * update and leave saving to the surrounding unit of work.
 */
using System.Globalization;
using FluentResults;
using gardenor.lims.adminpanel.Args.CoveragePlanService;
using gardenor.lims.adminpanel.CoveragePlan;
using gardenor.lims.adminpanel.Enums;
using gardenor.lims.adminpanel.LocalEventArgs.CoveragePlanService;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.EventBus.Local;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Users;

namespace gardenor.lims.adminpanel.CoveragePlanService;

/// <summary>
/// Keeps coverage plan prices in step with the main price lists they came from; plans with
/// LockSynchronization keep their prices. Each change raises CoveragePlanServiceActionDoneEto, which
/// writes the plan's log.
/// </summary>
public class CoveragePlanServiceManager : ICoveragePlanServiceManager, ITransientDependency
{
    private readonly IRepository<CoveragePlanServiceEntity, Guid> CoveragePlanServiceRepository;
    /// <summary>
    /// Read only by AddPriceListServiceAsync, to rank a plan's price lists.
    /// </summary>
    private readonly IRepository<CoveragePlanEntity, Guid> CoveragePlanRepository;
    private readonly ILocalEventBus LocalEventBus;
    /// <summary>
    /// Both are read only in PublishActionDoneAsync: a call without a tenant logs Guid.Empty as the
    /// tenant, and one without a user logs a null creator.
    /// </summary>
    private readonly ICurrentUser CurrentUser;
    private readonly ICurrentTenant CurrentTenant;

    public CoveragePlanServiceManager(IRepository<CoveragePlanServiceEntity, Guid> coveragePlanServiceRepository,
        IRepository<CoveragePlanEntity, Guid> coveragePlanRepository, ILocalEventBus localEventBus, ICurrentUser currentUser,
        ICurrentTenant currentTenant)
    {
        CoveragePlanServiceRepository = coveragePlanServiceRepository;
        CoveragePlanRepository = coveragePlanRepository;
        LocalEventBus = localEventBus;
        CurrentUser = currentUser;
        CurrentTenant = currentTenant;
    }

    // An unknown id throws EntityNotFoundException from the repository.
    public async Task<Result<CoveragePlanServiceEntity>> GetAsync(Guid id) => Result.Ok(await CoveragePlanServiceRepository.GetAsync(id));

    /// <summary>
    /// Unfiltered: rows of every plan, with no plan or lock condition.
    /// </summary>
    public Task<IQueryable<CoveragePlanServiceEntity>> GetQueryableAsync() => CoveragePlanServiceRepository.GetQueryableAsync();

    // The services of one plan; only the other filters that are set apply.
    public async Task<Result<IQueryable<CoveragePlanServiceEntity>>> CreateFilteredQuery(CoveragePlanServiceCreateFilteredQueryArgs args)
    {
        var query = await CoveragePlanServiceRepository.GetQueryableAsync();
        // A null or empty ServiceIds means no service filter, so an empty list returns every row
        // of the plan rather than none. Name is a substring match on the service name copied into
        // the row, and IsActive compares that copy's flag.
        return Result.Ok(query
            .Where(s => s.CoveragePlan.Id == args.CoveragePlanId)
            .WhereIf(args.ServiceIds is { Count: > 0 }, s => args.ServiceIds!.Contains(s.Service.Id))
            .WhereIf(!string.IsNullOrWhiteSpace(args.Name), s => s.Service.Name.Contains(args.Name!))
            .WhereIf(args.IsActive.HasValue, s => s.Service.IsActive == args.IsActive));
    }

    public async Task<Result<CoveragePlanServiceEntity>> CreateAsync(CoveragePlanServiceEntity coveragePlanService)
    {
        // The row is saved with the prices it carries and nothing is recomputed; the log gets only
        // the new price.
        await CoveragePlanServiceRepository.InsertAsync(coveragePlanService);
        await PublishActionDoneAsync(coveragePlanService.CoveragePlan.Id, CoveragePlanLogActionEnum.AddService, coveragePlanService,
            updatedValue: Text(coveragePlanService.ServicePrice));
        return Result.Ok(coveragePlanService);
    }

    public async Task<Result<CoveragePlanServiceEntity>> UpdateAsync(CoveragePlanServiceEntity coveragePlanService, UpdateCoveragePlanServiceArgs args)
    {
        // Read before Update so the log can show both prices; read afterwards, both values would
        // be the new one.
        var oldPrice = coveragePlanService.ServicePrice;
        coveragePlanService.Update(args);
        await CoveragePlanServiceRepository.UpdateAsync(coveragePlanService);
        await PublishActionDoneAsync(coveragePlanService.CoveragePlan.Id, CoveragePlanLogActionEnum.UpdateServicePrice, coveragePlanService,
            Text(oldPrice), Text(coveragePlanService.ServicePrice));
        return Result.Ok(coveragePlanService);
    }

    public async Task<Result> DeleteManyAsync(Guid coveragePlanId, List<Guid> ids)
    {
        // Only ids that belong to the given plan are deleted; ids of other plans or unknown ids
        // are skipped without error. Each removal is logged with its last price as the old value.
        foreach (var coveragePlanService in await CoveragePlanServiceRepository.GetListAsync(s =>
                     s.CoveragePlan.Id == coveragePlanId && ids.Contains(s.Id)))
        {
            await CoveragePlanServiceRepository.DeleteAsync(coveragePlanService);
            await PublishActionDoneAsync(coveragePlanId, CoveragePlanLogActionEnum.RemoveService, coveragePlanService,
                Text(coveragePlanService.ServicePrice));
        }

        return Result.Ok();
    }

    /// <summary>
    /// Inserts every row as given, with no duplicate check and no log event.
    /// </summary>
    public Task<Result> CreateManyAsync(List<CoveragePlanServiceEntity> coveragePlanServices, Guid coveragePlanId) =>
        BulkInsertAsync(coveragePlanServices, [coveragePlanId]);

    // The given services are saved: new ones added, the plan's others kept (UpdateOnly) or removed
    // (DeleteAdd). None leaves the plan's services as they are.
    public async Task<Result> UpdateManyCoveragePlanServicesAsync(Guid coveragePlanId, List<CoveragePlanServiceEntity> coveragePlanServices,
        CoveragePlanServiceAction action)
    {
        if (action == CoveragePlanServiceAction.None)
        {
            return Result.Ok();
        }

        // Rows are matched by entity Id only. With stored {A, B} and given {B, C}, DeleteAdd
        // removes A and inserts C, while any action other than None or DeleteAdd keeps A and
        // inserts C; B stays as stored in both cases and its given values go unused.
        var stored = await CoveragePlanServiceRepository.GetListAsync(s => s.CoveragePlan.Id == coveragePlanId);
        var givenIds = coveragePlanServices.Select(s => s.Id).ToHashSet();
        if (action == CoveragePlanServiceAction.DeleteAdd)
        {
            await BulkDeleteAsync(stored.Where(s => !givenIds.Contains(s.Id)).ToList(), [coveragePlanId]);
        }

        var storedIds = stored.Select(s => s.Id).ToHashSet();
        return await BulkInsertAsync(coveragePlanServices.Where(s => !storedIds.Contains(s.Id)).ToList(), [coveragePlanId]);
    }

    public async Task<Result> UpdateCoveragePlanValueObjectAsync(CreateUpdateCoveragePlanValueObjectArgs args)
    {
        // args.Id is the plan's id; every row of that plan gets the new plan copy, with no log
        // event.
        foreach (var coveragePlanService in await CoveragePlanServiceRepository.GetListAsync(s => s.CoveragePlan.Id == args.Id))
        {
            coveragePlanService.UpdateCoveragePlan(args);
        }

        return Result.Ok();
    }

    public async Task<Result> DeleteCoveragePlanServicesAsync(IReadOnlyCollection<Guid> coveragePlanIds)
    {
        // Copied to a list so the same ids serve both the query and the bulk delete.
        var planIds = coveragePlanIds.ToList();
        return await BulkDeleteAsync(await CoveragePlanServiceRepository.GetListAsync(s => planIds.Contains(s.CoveragePlan.Id)), planIds);
    }

    /// <summary>
    /// Deletes row by row with no log event; an empty list just returns Ok.
    /// </summary>
    public async Task<Result> BulkDeleteAsync(List<CoveragePlanServiceEntity> coveragePlanServices, List<Guid> coveragePlanIds)
    {
        foreach (var coveragePlanService in coveragePlanServices)
        {
            await CoveragePlanServiceRepository.DeleteAsync(coveragePlanService);
        }

        return Result.Ok();
    }

    /// <summary>
    /// Inserts row by row with no log event; an empty list just returns Ok.
    /// </summary>
    public async Task<Result> BulkInsertAsync(List<CoveragePlanServiceEntity> coveragePlanServices, List<Guid> coveragePlanIds)
    {
        foreach (var coveragePlanService in coveragePlanServices)
        {
            await CoveragePlanServiceRepository.InsertAsync(coveragePlanService);
        }

        return Result.Ok();
    }

    public async Task<Result> CoveragePlanServicesUpdateDataAsync(CreateUpdateCoveragePlanServiceValueObjectArgs args)
    {
        // Every plan's row for this service gets the new service copy, locked plans included, with
        // no log event.
        foreach (var coveragePlanService in await CoveragePlanServiceRepository.GetListAsync(s => s.Service.Id == args.ServiceId))
        {
            coveragePlanService.UpdateService(args);
        }

        return Result.Ok();
    }

    public async Task<Result> UpdateCoveragePlanPriceListsAsync(Guid mainPriceListId, string mainPriceListCode, string mainPriceListName)
    {
        // Unlike the price methods, this renames the list on locked plans too, since it does not
        // go through GetSynchronizedAsync.
        foreach (var coveragePlanService in await CoveragePlanServiceRepository.GetListAsync(s =>
                     s.MainPriceList != null && s.MainPriceList.Id == mainPriceListId))
        {
            coveragePlanService.SetMainPriceListName(mainPriceListCode, mainPriceListName);
        }

        return Result.Ok();
    }

    // The args carry the list price. A plan takes each service from its first price list that has
    // it (parent, complementary, last complementary), so a plan's price is replaced only when it came
    // from a later list; a price set without a list stays.
    public async Task<Result> AddPriceListServiceAsync(List<CreateCoveragePlanServiceArgs> args)
    {
        // Plans and stored rows are loaded once for the whole batch. The row query matches any
        // listed plan with any listed service, so the loop narrows each lookup to the exact plan
        // and service pair.
        var planIds = args.Select(a => a.CoveragePlan.Id).Distinct().ToList();
        var serviceIds = args.Select(a => a.Service.ServiceId).Distinct().ToList();
        var plans = (await CoveragePlanRepository.GetListAsync(p => planIds.Contains(p.Id))).ToDictionary(p => p.Id);
        var storedPrices = await CoveragePlanServiceRepository.GetListAsync(s =>
            planIds.Contains(s.CoveragePlan.Id) && serviceIds.Contains(s.Service.Id));

        foreach (var serviceArgs in args)
        {
            var stored = storedPrices.FirstOrDefault(s => s.CoveragePlan.Id == serviceArgs.CoveragePlan.Id && s.Service.Id == serviceArgs.Service.ServiceId);
            if (stored != null)
            {
                var plan = plans.GetValueOrDefault(serviceArgs.CoveragePlan.Id);
                // Ranks run from 0 for the parent plan's list to 3 for a list the plan does not
                // use. Stored from the complementary list (1) and offered by the parent list (0):
                // 0 >= 1 is false, so the row is replaced. Offered again by the same list, the
                // ranks are equal and the row is kept unchanged.
                if (stored.MainPriceList == null || Rank(plan, serviceArgs.MainPriceList?.Id) >= Rank(plan, stored.MainPriceList.Id))
                {
                    continue;
                }

                // The replaced row is deleted and a new one inserted, so the row gets a new Id and
                // the log shows only AddService.
                await CoveragePlanServiceRepository.DeleteAsync(stored);
            }

            var coveragePlanService = CoveragePlanServiceEntity.Create(serviceArgs);
            // The patient share is the rest of the coverage percentage: 80 covered gives 20 for
            // the patient.
            coveragePlanService.SetPatientPercentage(100 - coveragePlanService.InsuranceCoveragePercentage);
            // SetPrices reads the discount and coverage percentage from the new row, so it has to
            // run after Create; it overwrites all three prices.
            SetPrices(coveragePlanService, serviceArgs.ServicePrice);
            await CoveragePlanServiceRepository.InsertAsync(coveragePlanService);
            await PublishActionDoneAsync(coveragePlanService.CoveragePlan.Id, CoveragePlanLogActionEnum.AddService, coveragePlanService,
                updatedValue: Text(coveragePlanService.ServicePrice));
        }

        return Result.Ok();
    }

    public async Task<Result> UpdateCoveragePlanPriceListServicePriceAsync(Guid mainPriceListId, Guid serviceId, decimal servicePrice)
    {
        // Only unlocked plans that took this service from this list change. SetPrices applies the
        // list discount and coverage afresh, so a price edited on the plan is replaced: 300 with
        // no discount and 50 % coverage gives 300, 150 and 150.
        foreach (var coveragePlanService in await GetSynchronizedAsync(mainPriceListId, serviceId))
        {
            var oldPrice = coveragePlanService.ServicePrice;
            SetPrices(coveragePlanService, servicePrice);
            await PublishActionDoneAsync(coveragePlanService.CoveragePlan.Id, CoveragePlanLogActionEnum.UpdateServicePrice, coveragePlanService,
                Text(oldPrice), Text(coveragePlanService.ServicePrice));
        }

        return Result.Ok();
    }

    public async Task<Result> DeleteCoveragePlanPriceListServiceAsync(Guid mainPriceListId, Guid serviceId)
    {
        // Locked plans, and plans that priced the service from another list, keep their rows.
        foreach (var coveragePlanService in await GetSynchronizedAsync(mainPriceListId, serviceId))
        {
            await CoveragePlanServiceRepository.DeleteAsync(coveragePlanService);
            await PublishActionDoneAsync(coveragePlanService.CoveragePlan.Id, CoveragePlanLogActionEnum.RemoveService, coveragePlanService,
                Text(coveragePlanService.ServicePrice));
        }

        return Result.Ok();
    }

    /// <summary>
    /// A 10 % raise gives the factor 1.1; a 10 % discount in the method below gives 0.9, and a 100
    /// % discount gives 0.
    /// </summary>
    public Task<Result> RaiseMainPriceListServicesPriceAsync(Guid mainPriceListId, decimal raisePercentage) =>
        MultiplyPricesAsync(mainPriceListId, 1 + raisePercentage / 100, CoveragePlanLogActionEnum.RaisePrices, raisePercentage);

    public Task<Result> DiscountMainPriceListServicesPriceAsync(Guid mainPriceListId, decimal discountPercentage) =>
        MultiplyPricesAsync(mainPriceListId, 1 - discountPercentage / 100, CoveragePlanLogActionEnum.DiscountPrices, discountPercentage);

    // The whole price, its covered part and its patient part change by the same factor; each plan
    // logs the percentage once.
    private async Task<Result> MultiplyPricesAsync(Guid mainPriceListId, decimal factor, CoveragePlanLogActionEnum action, decimal percentage)
    {
        var coveragePlanServices = await GetSynchronizedAsync(mainPriceListId);
        foreach (var coveragePlanService in coveragePlanServices)
        {
            // The current plan prices are scaled rather than recomputed from a list price, so the
            // list discount is not applied again: 180, 144 and 36 raised by 10 % become 198, 158.4
            // and 39.6.
            coveragePlanService.SetServicePrice(coveragePlanService.ServicePrice * factor);
            coveragePlanService.SetInsuranceCoveragePrice(coveragePlanService.InsuranceCoveragePrice * factor);
            coveragePlanService.SetPatientPrice(coveragePlanService.PatientPrice * factor);
        }

        // Plan-level events carry no service fields; a list with no unlocked rows logs nothing.
        foreach (var coveragePlanId in coveragePlanServices.Select(s => s.CoveragePlan.Id).Distinct())
        {
            await PublishActionDoneAsync(coveragePlanId, action, changedValue: Text(percentage));
        }

        return Result.Ok();
    }

    // The plan gets the list price less its discount, covers its percentage of that, and the patient
    // pays the rest: 200 with a 10 % discount and 80 % coverage gives 180, 144 covered, 36 paid.
    private static void SetPrices(CoveragePlanServiceEntity coveragePlanService, decimal listPrice)
    {
        // A row without a main price list gets no discount; a 100 % discount makes all three
        // prices 0.
        var servicePrice = listPrice * (1 - (coveragePlanService.MainPriceList?.DiscountPercentage ?? 0) / 100);
        var coveragePrice = servicePrice * coveragePlanService.InsuranceCoveragePercentage / 100;
        coveragePlanService.SetServicePrice(servicePrice);
        coveragePlanService.SetInsuranceCoveragePrice(coveragePrice);
        // Taking the patient part as the remainder keeps the covered part plus the patient part
        // equal to the service price.
        coveragePlanService.SetPatientPrice(servicePrice - coveragePrice);
    }

    // The place of a price list among the plan's lists; one the plan does not use comes last.
    private static int Rank(CoveragePlanEntity? plan, Guid? mainPriceListId) =>
        mainPriceListId == plan?.ParentCoveragePlan?.PriceListId ? 0
        : mainPriceListId == plan?.ComplementaryCoveragePlan?.PriceListId ? 1
        : mainPriceListId == plan?.LastComplementaryCoveragePlan?.PriceListId ? 2
        : 3;

    /// <summary>
    /// A null serviceId selects every service of the list. The lock is read from the plan copy on
    /// each row, the one that UpdateCoveragePlanValueObjectAsync refreshes.
    /// </summary>
    private Task<List<CoveragePlanServiceEntity>> GetSynchronizedAsync(Guid mainPriceListId, Guid? serviceId = null) =>
        CoveragePlanServiceRepository.GetListAsync(s =>
            s.MainPriceList != null && s.MainPriceList.Id == mainPriceListId
            && (serviceId == null || s.Service.Id == serviceId)
            && !s.CoveragePlan.LockSynchronization);

    /// <summary>
    /// Invariant culture keeps the logged numbers the same on every server: 12.5, never 12,5.
    /// </summary>
    private static string Text(decimal value) => value.ToString(CultureInfo.InvariantCulture);

    /// <summary>
    /// The service fields stay null when no row is passed, as for raise and discount events; the
    /// old, updated and changed values arrive as strings already formatted by Text.
    /// </summary>
    private Task PublishActionDoneAsync(Guid coveragePlanId, CoveragePlanLogActionEnum action,
        CoveragePlanServiceEntity? coveragePlanService = null, string? oldValue = null, string? updatedValue = null, string? changedValue = null) =>
        LocalEventBus.PublishAsync(new CoveragePlanServiceActionDoneEto
        {
            TenantId = CurrentTenant.Id ?? Guid.Empty,
            CoveragePlanId = coveragePlanId,
            CreatorId = CurrentUser.Id,
            CreatorName = CurrentUser.UserName,
            Action = action,
            ChangedValue = changedValue,
            OldValue = oldValue,
            UpdatedValue = updatedValue,
            ServiceId = coveragePlanService?.Service.Id,
            ServiceCode = coveragePlanService?.Service.Code,
            ServiceHISCode = coveragePlanService?.Service.HISCode,
            ServiceName = coveragePlanService?.Service.Name
        });
}
