/*
 * Propagates a service newly added to a main price list into each coverage plan that prices from
 * that list. It loads the service, then queries unlocked coverage plans whose parent,
 * complementary or last complementary price list matches the event's list. For each plan it builds
 * a CreateCoveragePlanServiceArgs that combines the plan, the matching price-list slot and the
 * service's flags. All args go to the coverage plan service manager in one call. The ids of every
 * plan found are then handed to CoveragePlanServiceGlabSync; if the service cannot be loaded,
 * nothing is created and no reconciliation is requested.
 */
using gardenor.lims.adminpanel.LocalEventArgs.MainPriceListService;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using gardenor.lims.adminpanel.Args.CoveragePlanService;
using gardenor.lims.adminpanel.CoveragePlan;
using gardenor.lims.adminpanel.CoveragePlanService;
using gardenor.lims.adminpanel.Service;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Volo.Abp.Guids;
using Volo.Abp.Uow;

namespace gardenor.lims.adminpanel.MainPriceListService.EventHandlers;

public class MainPriceListServiceAddedLocalEventHandler: LocalEventHandlerBase<MainPriceListServiceAddedLocalEventHandler, MainPriceListServiceAddedLocalEto>
{
    private readonly IServiceManager  ServiceManager;
    private readonly ICoveragePlanServiceManager CoveragePlanServiceManager;
    private readonly ICoveragePlanManager CoveragePlanManager;
    private readonly IGuidGenerator GuidGenerator;
    
        
    public MainPriceListServiceAddedLocalEventHandler(ICoveragePlanServiceManager coveragePlanServiceManager, IServiceManager serviceManager, ICoveragePlanManager coveragePlanManager, IGuidGenerator guidGenerator)
    {
        ServiceManager = serviceManager;
        CoveragePlanServiceManager = coveragePlanServiceManager; 
        CoveragePlanManager = coveragePlanManager;
        GuidGenerator = guidGenerator;
    }
    
    [UnitOfWork]
    public override async Task ProcessEventAsync(MainPriceListServiceAddedLocalEto eventData, string tenantName)
    {
        var service = await ServiceManager.GetAsync(eventData.ServiceId);
        if (service.IsFailed)
        {
            // The errors are logged and the method returns normally, so the event is not retried
            // by an exception from here.
            Logger.LogCritical("Error while getting the service: {error}", service.Errors);
            return;
        }

        // Fetch Coverage Plans using either the Parent & Complementary Price List Id
        var query = await CoveragePlanManager.GetQueryableAsync();
        // A plan matches if any of its three price-list slots points at the event's list. Plans
        // with LockSynchronization set are excluded, so they neither receive the service nor are
        // reconciled. ToList runs the query once, and the same list feeds both the loop and the
        // sync call.
        var coveragePlans = query
            .Where(x =>
                ((x.ParentCoveragePlan != null && x.ParentCoveragePlan.PriceListId == eventData.MainPriceListId)
                 || (x.ComplementaryCoveragePlan != null && x.ComplementaryCoveragePlan.PriceListId == eventData.MainPriceListId) || (x.LastComplementaryCoveragePlan != null && x.LastComplementaryCoveragePlan.PriceListId == eventData.MainPriceListId))
                && !x.LockSynchronization)
            .ToList();
        var coveragePlanServiceArgs = new List<CreateCoveragePlanServiceArgs>();

        foreach (var coveragePlan in coveragePlans)
        {
            // The query already guarantees one slot matches, so the null check only guards the
            // loop.
            var planPriceList = GetPriceList(coveragePlan, eventData.MainPriceListId);
            if (planPriceList == null)
                continue;

            // Each arg gets a fresh id from the GUID generator. Coverage comes from the matched
            // slot, so a plan whose parent list covers 80 and whose complementary list covers 20
            // gets 20 when the event names the complementary list. RefundablePercentage is fixed
            // at 100 regardless of the service.
            var arg = new CreateCoveragePlanServiceArgs
            {
                Id = GuidGenerator.Create(),
                CoveragePlan = ToCreateCoveragePlanValueObjectArgs(coveragePlan),
                MainPriceList = ToCoveragePlanMainPriceListValueObjectArgs(planPriceList),
                Service = ToCreateUpdateCoveragePlanServiceValueObjectArgs(service.Value),
                InsuranceCoveragePercentage = planPriceList.CoveragePercentage,
                ServicePrice = eventData.ServicePrice, 
                Taxable = service.Value.Taxable,
                Discountable = service.Value.Discountable ,
                PreAuthorization = service.Value.PreAuthorization,
                Refundable= service.Value.Refundable, 
                RefundablePercentage = 100
            };

            coveragePlanServiceArgs.Add(arg);
        }

        // Called even when no plan matched, in which case it receives an empty list.
        var result = await CoveragePlanServiceManager.AddPriceListServiceAsync(coveragePlanServiceArgs);
        if (result.IsSuccess)
            Logger.LogInformation("Coverage Plan Price List Service  Added {service}",
                "MainPriceListServiceAddedLocalEventHandler");

        var sync = LazyServiceProvider.LazyGetRequiredService<CoveragePlanServiceGlabSync>();
        // Ids of all fetched plans are passed, whether or not the add succeeded.
        sync.ReconcileOnCompleted(coveragePlans.Select(x => x.Id).ToList());
    }
    
    protected override Dictionary<string, string> GetScopeInformation(MainPriceListServiceAddedLocalEto eventData)
    {
        var scopeInformation = base.GetScopeInformation(eventData);

        scopeInformation.Add("TenantId", eventData.TenantId.ToString());

        scopeInformation.Add("MainPriceListId", eventData.MainPriceListId.ToString());

        return scopeInformation;
    }
    
    /// <summary>
    /// Checks the slots in the order parent, complementary, last complementary and returns the
    /// first whose PriceListId equals the given id. The null-conditional skips empty slots, and
    /// null is returned when none match. If a plan uses the same list in two slots, the earlier
    /// slot wins.
    /// </summary>
    private CoveragePlanPriceListValueObject GetPriceList(CoveragePlanEntity entity, Guid priceListId)
    {
        return new[] { entity.ParentCoveragePlan, entity.ComplementaryCoveragePlan, entity.LastComplementaryCoveragePlan }
            .FirstOrDefault(plan => plan?.PriceListId == priceListId);
    }

    /// <summary>
    /// Only the plan's identity and lock flag are carried into the value-object args.
    /// </summary>
    private CreateUpdateCoveragePlanValueObjectArgs ToCreateCoveragePlanValueObjectArgs(CoveragePlanEntity coveragePlan)
    {
        return new CreateUpdateCoveragePlanValueObjectArgs()
        {
            Id = coveragePlan.Id,
            Code = coveragePlan.Code,
            Name = coveragePlan.Name,
            LockSynchronization = coveragePlan.LockSynchronization,
        };
    }

    /// <summary>
    /// Maps the plan's matched slot, not the price list entity, so the discount and coverage
    /// percentages are the plan's own values for that list.
    /// </summary>
    private CoveragePlanMainPriceListValueObjectArgs
        ToCoveragePlanMainPriceListValueObjectArgs(CoveragePlanPriceListValueObject mainPriceList)
    {
        return new CoveragePlanMainPriceListValueObjectArgs()
        {
            Id = mainPriceList.PriceListId,
            Code = mainPriceList.PriceListCode,
            Name = mainPriceList.PriceListName,
            DiscountPercentage = mainPriceList.DiscountPercentage,
            CoveragePercentage = mainPriceList.CoveragePercentage
        };
    }

    /// <summary>
    /// Carries the service's identity, type and print and profile flags; the pricing flags are set
    /// directly on the outer args instead.
    /// </summary>
    private CreateUpdateCoveragePlanServiceValueObjectArgs ToCreateUpdateCoveragePlanServiceValueObjectArgs(
        ServiceEntity service)
    {
        return new CreateUpdateCoveragePlanServiceValueObjectArgs()
        {
            ServiceId = service.Id,
            ServiceCode = service.Code,
            ServiceHisCode = service.HISCode,
            ServiceName = service.Name,
            ServiceType = service.ServiceType,
            IsPrintable = service.IsPrintable,
            IsProfile = service.IsProfile
        };
    }
}
