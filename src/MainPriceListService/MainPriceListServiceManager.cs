/*
 * Manages the prices of services on main price lists. It finds and filters one list's priced
 * services, adds, reprices and removes them, raises or discounts a whole list, saves uploaded
 * services, and keeps the service copies in step when a service changes or is deleted. Each
 * list-level change is applied first, then announced by a change event and a log event that carry
 * the current user and tenant. The two methods keyed by a service id across all lists change rows
 * only and publish nothing. Only a duplicate add returns a failure; an unknown id for GetAsync or
 * a price update throws from the repository instead.
 */
using FluentResults;
using gardenor.lims.adminpanel.Args.MainPriceListService;
using gardenor.lims.adminpanel.Enums;
using gardenor.lims.adminpanel.LocalEventArgs.MainPriceListService;
using gardenor.lims.adminpanel.Localization;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.EventBus.Local;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Users;

namespace gardenor.lims.adminpanel.MainPriceListService;

/// <summary>
/// Every change to a list's prices raises its own local event, which carries the change on to the
/// coverage plans priced from the list, and MainPriceListServiceActionDoneEto, which writes the list's
/// log.
/// </summary>
public class MainPriceListServiceManager : IMainPriceListServiceManager, ITransientDependency
{
    private readonly IRepository<MainPriceListServiceEntity, Guid> MainPriceListServiceRepository;
    private readonly IStringLocalizer<adminpanelResource> Localizer;
    private readonly ILocalEventBus LocalEventBus;
    /// <summary>
    /// This supplies CreatorId and CreatorName on every log event.
    /// </summary>
    private readonly ICurrentUser CurrentUser;
    /// <summary>
    /// This supplies TenantId on every event; when there is no current tenant, Guid.Empty is sent.
    /// </summary>
    private readonly ICurrentTenant CurrentTenant;

    public MainPriceListServiceManager(IRepository<MainPriceListServiceEntity, Guid> mainPriceListServiceRepository,
        IStringLocalizer<adminpanelResource> localizer, ILocalEventBus localEventBus, ICurrentUser currentUser, ICurrentTenant currentTenant)
    {
        MainPriceListServiceRepository = mainPriceListServiceRepository;
        Localizer = localizer;
        LocalEventBus = localEventBus;
        CurrentUser = currentUser;
        CurrentTenant = currentTenant;
    }

    // An unknown id throws EntityNotFoundException from the repository.
    public async Task<Result<MainPriceListServiceEntity>> GetAsync(Guid id) =>
        Result.Ok(await MainPriceListServiceRepository.GetAsync(id));

    // The services of one list; only the other filters that are set apply.
    public async Task<Result<IQueryable<MainPriceListServiceEntity>>> GetQueryableByMainPriceListIdAsync(MainPriceListServiceCreateFilteredQueryArgs args)
    {
        var query = await MainPriceListServiceRepository.GetQueryableAsync();
        return Result.Ok(query
            .Where(s => s.MainPriceList.Id == args.MainPriceListId)
            .WhereIf(args.ServiceId.HasValue, s => s.Service.Id == args.ServiceId)
            .WhereIf(!string.IsNullOrWhiteSpace(args.Code), s => s.Service.Code.Contains(args.Code!))
            .WhereIf(!string.IsNullOrWhiteSpace(args.HISCode), s => s.Service.HISCode.Contains(args.HISCode!))
            .WhereIf(!string.IsNullOrWhiteSpace(args.Name), s => s.Service.Name.Contains(args.Name!))
            .WhereIf(args.ServiceType.HasValue, s => s.Service.ServiceType == args.ServiceType)
            .WhereIf(args.PriceFrom.HasValue, s => s.ServicePrice >= args.PriceFrom)
            .WhereIf(args.PriceTo.HasValue, s => s.ServicePrice <= args.PriceTo)
            .WhereIf(args.IsActive.HasValue, s => s.Service.IsActive == args.IsActive)
            .WhereIf(args.Taxable.HasValue, s => s.Service.Taxable == args.Taxable)
            .WhereIf(args.Discountable.HasValue, s => s.Service.Discountable == args.Discountable)
            .WhereIf(args.PreAuthorization.HasValue, s => s.Service.PreAuthorization == args.PreAuthorization)
            .WhereIf(args.Refundable.HasValue, s => s.Service.Refundable == args.Refundable)
            .WhereIf(args.IsPrintable.HasValue, s => s.Service.IsPrintable == args.IsPrintable)
            .WhereIf(args.IsProfile.HasValue, s => s.Service.IsProfile == args.IsProfile));
    }

    public Task<IQueryable<MainPriceListServiceEntity>> GetQueryableAsync() => MainPriceListServiceRepository.GetQueryableAsync();

    // A service is on a list at most once.
    public async Task<Result<MainPriceListServiceEntity>> CreateAsync(MainPriceListServiceEntity mainPriceListService)
    {
        // Duplicates are judged by the pair of list id and service id, so the same service may be
        // priced on two different lists.
        if (await MainPriceListServiceRepository.AnyAsync(s =>
                s.MainPriceList.Id == mainPriceListService.MainPriceList.Id && s.Service.Id == mainPriceListService.Service.Id))
        {
            // A duplicate returns this failure before any insert or event takes place.
            return Result.Fail<MainPriceListServiceEntity>(Localizer["ErrorCode:Adminpanel:410", "Main price list service",
                $"Service: {mainPriceListService.Service.Name}"]);
        }

        // The order is: the row is inserted, then the added event carries every copied service
        // field, and then the log event follows.
        await MainPriceListServiceRepository.InsertAsync(mainPriceListService);
        var service = mainPriceListService.Service;
        await LocalEventBus.PublishAsync(new MainPriceListServiceAddedLocalEto
        {
            TenantId = CurrentTenant.Id ?? Guid.Empty,
            MainPriceListId = mainPriceListService.MainPriceList.Id,
            ServiceId = service.Id,
            ServicePrice = mainPriceListService.ServicePrice,
            ServiceCode = service.Code,
            ServiceHISCode = service.HISCode,
            ServiceName = service.Name,
            ServiceType = service.ServiceType,
            IsActive = service.IsActive,
            Taxable = service.Taxable,
            Discountable = service.Discountable,
            PreAuthorization = service.PreAuthorization,
            Refundable = service.Refundable,
            IsPrintable = service.IsPrintable,
            IsProfile = service.IsProfile
        });
        // The log receives the starting price as the updated price and has no old price.
        await PublishActionDoneAsync(mainPriceListService.MainPriceList.Id, MainPriceListLogActionEnum.AddService, mainPriceListService,
            updatedPrice: mainPriceListService.ServicePrice);
        return Result.Ok(mainPriceListService);
    }

    public async Task<Result<MainPriceListServiceEntity>> UpdateServicePriceAsync(Guid id, decimal newPrice)
    {
        // An unknown id throws here, before anything changes or is published.
        var mainPriceListService = await MainPriceListServiceRepository.GetAsync(id);
        // The old price is read before UpdatePrice overwrites it, so a change from 150 to 175 logs
        // old 150 and updated 175.
        var oldPrice = mainPriceListService.ServicePrice;
        mainPriceListService.UpdatePrice(newPrice);
        await MainPriceListServiceRepository.UpdateAsync(mainPriceListService);
        // This event carries only the ids and the new price, not the old one.
        await LocalEventBus.PublishAsync(new MainPriceListServicePriceChangedLocalEto
        {
            TenantId = CurrentTenant.Id ?? Guid.Empty,
            MainPriceListId = mainPriceListService.MainPriceList.Id,
            ServiceId = mainPriceListService.Service.Id,
            ServicePrice = newPrice
        });
        await PublishActionDoneAsync(mainPriceListService.MainPriceList.Id, MainPriceListLogActionEnum.UpdateServicePrice, mainPriceListService,
            oldPrice, newPrice);
        return Result.Ok(mainPriceListService);
    }

    // Every price of the list goes up by the percentage: 10 turns 200 into 220.
    public async Task<Result> RaiseMainPriceListServicesPriceAsync(Guid mainPriceListId, decimal raisePercentage)
    {
        // A percentage of 7.5 gives a factor of 1.075, so 199.99 becomes 214.98925; no rounding is
        // applied.
        await MultiplyPricesAsync(mainPriceListId, 1 + raisePercentage / 100);
        // Both events are published even when the list has no priced services.
        await LocalEventBus.PublishAsync(new MainPriceListRaiseAppliedLocalEto
        {
            TenantId = CurrentTenant.Id ?? Guid.Empty,
            MainPriceListId = mainPriceListId,
            RaisePercentage = raisePercentage
        });
        // The log entry names no service and records only the percentage.
        await PublishActionDoneAsync(mainPriceListId, MainPriceListLogActionEnum.RaiseMainPriceList, raisePercentage: raisePercentage);
        return Result.Ok();
    }

    // Every price of the list goes down by the percentage: 10 turns 200 into 180.
    public async Task<Result> DiscountMainPriceListServicesPriceAsync(Guid mainPriceListId, decimal discountPercentage)
    {
        // A percentage of 12.5 gives a factor of 0.875, turning 200 into 175, and a percentage of
        // 100 sets every price to 0.
        await MultiplyPricesAsync(mainPriceListId, 1 - discountPercentage / 100);
        await LocalEventBus.PublishAsync(new MainPriceListDiscountAppliedLocalEto
        {
            TenantId = CurrentTenant.Id ?? Guid.Empty,
            MainPriceListId = mainPriceListId,
            DiscountPercentage = discountPercentage
        });
        await PublishActionDoneAsync(mainPriceListId, MainPriceListLogActionEnum.DiscountMainPriceList, discountPercentage: discountPercentage);
        return Result.Ok();
    }

    // An unknown id is left alone and raises no event.
    public async Task<Result> DeleteAsync(Guid id)
    {
        // FindAsync returns null for an unknown id instead of throwing.
        var mainPriceListService = await MainPriceListServiceRepository.FindAsync(id);
        if (mainPriceListService == null)
        {
            return Result.Ok();
        }

        // After the delete, the already loaded entity still supplies the ids and price for both
        // events.
        await MainPriceListServiceRepository.DeleteAsync(mainPriceListService);
        await LocalEventBus.PublishAsync(new MainPriceListServiceRemovedLocalEto
        {
            TenantId = CurrentTenant.Id ?? Guid.Empty,
            MainPriceListId = mainPriceListService.MainPriceList.Id,
            ServiceId = mainPriceListService.Service.Id
        });
        // The removed price is logged as the old price, with no updated price.
        await PublishActionDoneAsync(mainPriceListService.MainPriceList.Id, MainPriceListLogActionEnum.RemoveService, mainPriceListService,
            oldPrice: mainPriceListService.ServicePrice);
        return Result.Ok();
    }

    // The given services are saved on the list: those not yet on it are added, the others were
    // changed in place.
    public async Task<Result> UpdateManyMainPriceServicesAsync(Guid mainPriceListId, List<MainPriceListServiceEntity> mainPriceListServices)
    {
        var query = await MainPriceListServiceRepository.GetQueryableAsync();
        // These are the ids of the priced services already stored on this list; matching uses each
        // priced service's own Id, not its service id.
        var storedIds = (await query.Where(s => s.MainPriceList.Id == mainPriceListId).Select(s => s.Id).ToListAsync()).ToHashSet();
        // With A and B stored and A and C given, only C is inserted, and A is not passed to the
        // repository here.
        foreach (var mainPriceListService in mainPriceListServices.Where(s => !storedIds.Contains(s.Id)))
        {
            await MainPriceListServiceRepository.InsertAsync(mainPriceListService);
        }

        // One event and one log entry cover the whole upload, whatever the number of services
        // given, including none.
        await LocalEventBus.PublishAsync(new MainPriceListServicesUploadedLocalEto
        {
            TenantId = CurrentTenant.Id ?? Guid.Empty,
            MainPriceListId = mainPriceListId
        });
        // This log entry has neither a service nor any prices.
        await PublishActionDoneAsync(mainPriceListId, MainPriceListLogActionEnum.UploadMainPriceList);
        return Result.Ok();
    }

    public async Task<Result> DeleteMainPriceListsServiceAsync(Guid serviceId)
    {
        // Removes the service from every list that prices it; no removal event or log event is
        // published.
        foreach (var mainPriceListService in await MainPriceListServiceRepository.GetListAsync(s => s.Service.Id == serviceId))
        {
            await MainPriceListServiceRepository.DeleteAsync(mainPriceListService);
        }

        return Result.Ok();
    }

    public async Task<Result> UpdateMainPriceListsServiceAsync(UpdateServiceValueObjectArgs args)
    {
        foreach (var mainPriceListService in await MainPriceListServiceRepository.GetListAsync(s => s.Service.Id == args.Id))
        {
            // Only the service copy is refreshed; the price and the list copy stay the same, and
            // nothing is published.
            mainPriceListService.UpdateService(args);
        }

        return Result.Ok();
    }

    private async Task MultiplyPricesAsync(Guid mainPriceListId, decimal factor)
    {
        // Loads every priced service on the list and scales each loaded price in place by the
        // factor.
        foreach (var mainPriceListService in await MainPriceListServiceRepository.GetListAsync(s => s.MainPriceList.Id == mainPriceListId))
        {
            mainPriceListService.UpdatePrice(mainPriceListService.ServicePrice * factor);
        }
    }

    /// <summary>
    /// Builds the log event. CreatorId and CreatorName come from the current user, and the service
    /// fields come from the optional priced service or are null without one. Each price or
    /// percentage is set only when the caller passes it.
    /// </summary>
    private Task PublishActionDoneAsync(Guid mainPriceListId, MainPriceListLogActionEnum action,
        MainPriceListServiceEntity? mainPriceListService = null, decimal? oldPrice = null, decimal? updatedPrice = null,
        decimal? raisePercentage = null, decimal? discountPercentage = null) =>
        LocalEventBus.PublishAsync(new MainPriceListServiceActionDoneEto
        {
            TenantId = CurrentTenant.Id ?? Guid.Empty,
            MainPriceListId = mainPriceListId,
            Action = action,
            CreatorId = CurrentUser.Id,
            CreatorName = CurrentUser.UserName,
            ServiceId = mainPriceListService?.Service.Id,
            ServiceCode = mainPriceListService?.Service.Code,
            ServiceHISCode = mainPriceListService?.Service.HISCode,
            ServiceName = mainPriceListService?.Service.Name,
            ServiceOldPrice = oldPrice,
            ServiceUpdatedPrice = updatedPrice,
            RaisePercentage = raisePercentage,
            DiscountPersentage = discountPercentage
        });
}
