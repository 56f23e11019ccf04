/*
 * Responds to a main price list upload by rebuilding the coverage plan services of every unlocked
 * coverage plan that uses that list in its parent, complementary or last complementary slot.
 * ProcessEventAsync gathers those plans and builds new service rows from each slot's price list,
 * applying the discount and the coverage split. It then deletes the plans' existing rows and
 * bulk-inserts the new ones. Only after a successful insert does it push the rows to GLab and push
 * the uploaded list's prices as default price plan prices. A failed read, delete or insert logs a
 * critical message and ends the handler.
 */
using gardenor.lims.adminpanel.Args.CoveragePlanService;
using gardenor.lims.adminpanel.CoveragePlan;
using gardenor.lims.adminpanel.CoveragePlanService;
using gardenor.lims.adminpanel.LocalEventArgs.MainPriceListService;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Guids;
using Volo.Abp.Uow;

namespace gardenor.lims.adminpanel.MainPriceListService.EventHandlers;
public class MainPriceListServicesUploadedEventHandler(ICoveragePlanServiceManager CoveragePlanServiceManager, IMainPriceListServiceManager MainPriceListServiceManager, ICoveragePlanManager CoveragePlanManager, IGuidGenerator GuidGenerator) : LocalEventHandlerBase<MainPriceListServicesUploadedEventHandler, MainPriceListServicesUploadedLocalEto>
{
    /// <summary>
    /// ABP's UnitOfWork attribute wraps this method in a unit of work, so the reads and manager
    /// calls below run inside it.
    /// </summary>
    [UnitOfWork]
    public override async Task ProcessEventAsync(MainPriceListServicesUploadedLocalEto eventData, string tenantName)
    {
        #region Get the Coverage plans that are associated with the provided price list IDs
        // A plan is picked when any of its three slots points at the uploaded list. Plans with
        // LockSynchronization set are left out here, and the delete query below filters them out
        // the same way, so their rows are not touched.
        var coveragePlanQuery = await CoveragePlanManager.GetQueryableAsync();
        List<CoveragePlanEntity> coveragePlans = coveragePlanQuery.Where(cp =>
            ((cp.ParentCoveragePlan != null && cp.ParentCoveragePlan.PriceListId == eventData.MainPriceListId) ||
            (cp.ComplementaryCoveragePlan != null && cp.ComplementaryCoveragePlan.PriceListId == eventData.MainPriceListId) ||
            (cp.LastComplementaryCoveragePlan != null && cp.LastComplementaryCoveragePlan.PriceListId == eventData.MainPriceListId))
            && !cp.LockSynchronization
        ).ToList();

        // Holds the new rows for all picked plans. The same list is the bulk insert input and the
        // upsert list sent to GLab.
        List<CoveragePlanServiceEntity> servicesToAddOrUpdate = [];

        foreach (var coveragePlan in coveragePlans)
        {
            // Slots are read in the order parent, complementary, last complementary, and each
            // later slot adds only services not yet taken. For example, parent A,B, complementary
            // B,C and last C,D give A and B from parent, C from complementary and D from last.
            var coverageServicesToAddOrUpdate = new List<CoveragePlanServiceEntity>();

            if (coveragePlan.ParentCoveragePlan != null)
            {
                // Services come from the slot's own price list, which need not be the uploaded
                // one, so the plan's whole service set is rebuilt and not only the part from the
                // uploaded list.
                var parentServices = await MainPriceListServiceManager.GetQueryableByMainPriceListIdAsync(new() { MainPriceListId = coveragePlan.ParentCoveragePlan.PriceListId });
                if (parentServices.IsFailed)
                {
                    Logger.LogCritical("Failed getting Parent Price List Services in {service}, Error {error}", nameof(MainPriceListServicesUploadedEventHandler), parentServices.Errors);
                    // Returning here ends the whole event, so no plan is deleted, inserted or
                    // synced, including plans already handled earlier in the loop.
                    return;
                }
                coverageServicesToAddOrUpdate.AddRange(GetCoveragePlanServiceEntity(coveragePlan, coveragePlan.ParentCoveragePlan, await parentServices.Value.ToListAsync()));
            }

            if (coveragePlan.ComplementaryCoveragePlan != null)
            {
                var complementaryServicesResult = await MainPriceListServiceManager.GetQueryableByMainPriceListIdAsync(new() { MainPriceListId = coveragePlan.ComplementaryCoveragePlan.PriceListId });
                if (complementaryServicesResult.IsFailed)
                {
                    Logger.LogCritical("Failed getting Complementary Price List Services in {service}, Error {error}", nameof(MainPriceListServicesUploadedEventHandler), complementaryServicesResult.Errors);
                    return;
                }

                // serviceIds is a lazy projection over the list, so it holds whatever has been
                // added for this plan at the moment the query below runs.
                var serviceIds = coverageServicesToAddOrUpdate.Select(s => s.Service.Id);
                var complementaryServices = await complementaryServicesResult.Value.Where(s => !serviceIds.Contains(s.Service.Id)).ToListAsync();

                coverageServicesToAddOrUpdate.AddRange(GetCoveragePlanServiceEntity(coveragePlan, coveragePlan.ComplementaryCoveragePlan, complementaryServices));
            }

            if (coveragePlan.LastComplementaryCoveragePlan != null)
            {
                var lastComplementaryServicesResult = await MainPriceListServiceManager.GetQueryableByMainPriceListIdAsync(new() { MainPriceListId = coveragePlan.LastComplementaryCoveragePlan.PriceListId });
                if (lastComplementaryServicesResult.IsFailed)
                {
                    Logger.LogCritical("Failed getting Last Complementary Price List Services in {service}, Error {error}", nameof(MainPriceListServicesUploadedEventHandler), lastComplementaryServicesResult.Errors);
                    return;
                }

                // This projection runs after the complementary rows are added, so it excludes
                // services taken from both the parent and the complementary lists.
                var serviceIds = coverageServicesToAddOrUpdate.Select(s => s.Service.Id);
                var lastComplementaryServices = await lastComplementaryServicesResult.Value.Where(s => !serviceIds.Contains(s.Service.Id)).ToListAsync();

                coverageServicesToAddOrUpdate.AddRange(GetCoveragePlanServiceEntity(coveragePlan, coveragePlan.LastComplementaryCoveragePlan, lastComplementaryServices));
            }

            servicesToAddOrUpdate.AddRange(coverageServicesToAddOrUpdate);
        }
        #endregion


        var coveragePlanServiceQuery = await CoveragePlanServiceManager.GetQueryableAsync();
        var coveragePlanIds = coveragePlans.Select(x => x.Id).ToList();
        // Rows go if they reference the uploaded list or belong to any picked plan, so a plan's
        // rows from its other price lists are replaced too. Rows of locked plans stay even when
        // they reference the uploaded list.
        var toBeDeleted = await coveragePlanServiceQuery.Where(s =>
                ((s.MainPriceList != null && s.MainPriceList.Id == eventData.MainPriceListId) || coveragePlanIds.Contains(s.CoveragePlan.Id)) &&
                !s.CoveragePlan.LockSynchronization
            ).ToListAsync();

        // Delete must run before insert; otherwise the new rows would sit beside the old ones for
        // the same plans. A failed delete stops here, before the insert.
        var deleteResult = await CoveragePlanServiceManager.BulkDeleteAsync(toBeDeleted, coveragePlanIds);
        if (deleteResult.IsFailed)
        {
            Logger.LogCritical("Failed deleting Coverage Plan Services in {service}, Error {error}", nameof(MainPriceListServicesUploadedEventHandler), deleteResult.Errors);
            return;
        }

        var result = await CoveragePlanServiceManager.BulkInsertAsync(servicesToAddOrUpdate, coveragePlanIds);

        // A failed insert stops here too, so rows that were not saved are not synced.
        if (result.IsFailed)
        {
            Logger.LogCritical("Failed inserting Coverage Plan Services in {service}, Error {error}", nameof(MainPriceListServicesUploadedEventHandler), result.Errors);
            return;
        }
        Logger.LogInformation("Coverage Plan Price List Service Updated {service}", nameof(MainPriceListServicesUploadedEventHandler));

        // Both external syncs run only after the local delete and insert succeed. Each catches its
        // own exceptions, so a sync failure is logged and the saved rows remain. Coverage plan
        // services are pushed before default prices.
        await SyncCoveragePlanServicesToGlabAsync(servicesToAddOrUpdate, coveragePlanIds);
        await SyncDefaultPricePlanPricesToGlabAsync(eventData.MainPriceListId);
    }

    /// <summary>
    /// Sends every service of the uploaded main price list to the default price plan, with its list
    /// price as the patient price, without discount or coverage split. A failed service read or an
    /// empty list ends the method with no external call, and exceptions are logged and swallowed.
    /// </summary>
    private async Task SyncDefaultPricePlanPricesToGlabAsync(Guid mainPriceListId)
    {
        try
        {
            var services = await MainPriceListServiceManager.GetQueryableByMainPriceListIdAsync(new() { MainPriceListId = mainPriceListId });
            if (services.IsFailed)
            {
                return;
            }

            var lines = await services.Value
                .Select(x => new GARDENOR.LIS.AntiCorruption.DTOs.ExternalServiceMapping.DefaultPricePlanServicePriceDto
                {
                    ServiceId = x.Service.Id,
                    PatientPrice = x.ServicePrice
                })
                .ToListAsync();

            if (lines.Count == 0)
            {
                return;
            }

            // The anti-corruption service is resolved from the lazy provider when first needed
            // here, not injected through the constructor.
            var antiCorruptionService = LazyServiceProvider.LazyGetRequiredService<GARDENOR.LIS.AntiCorruption.Services.IAntiCorruptionServiceService>();
            var result = await antiCorruptionService.SyncDefaultPricePlanPricesAsync(
                new GARDENOR.LIS.AntiCorruption.DTOs.ExternalServiceMapping.SyncDefaultPricePlanPricesDto
                {
                    Services = lines
                });

            if (result.IsFailed)
            {
                Logger.LogError("Default price plan sync failed in {Service}: {Errors}", nameof(MainPriceListServicesUploadedEventHandler), string.Join(", ", result.Errors.Select(x => x.Message)));
                return;
            }

            Logger.LogInformation("Default price plan synced from main price list {MainPriceListId}: {Added} added, {Updated} updated, {Skipped} skipped.",
                mainPriceListId, result.Value.Added, result.Value.Updated, result.Value.Skipped);
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Default price plan sync threw in {Service}", nameof(MainPriceListServicesUploadedEventHandler));
        }
    }

    /// <summary>
    /// Sends one upsert per new row, keyed by plan id and service id with patient and coverage
    /// prices, and passes coveragePlanIds as ReconcileCoveragePlanIds. With no plan ids the call is
    /// skipped, and a null services list is sent as no upserts.
    /// </summary>
    private async Task SyncCoveragePlanServicesToGlabAsync(List<CoveragePlanServiceEntity> services, List<Guid> coveragePlanIds)
    {
        try
        {
            if (coveragePlanIds == null || coveragePlanIds.Count == 0)
                return;

            var antiCorruptionService = LazyServiceProvider.LazyGetRequiredService<GARDENOR.LIS.AntiCorruption.Services.IAntiCorruptionCoveragePlanService>();
            var input = new GARDENOR.LIS.AntiCorruption.DTOs.CoveragePlanMapping.SyncCoveragePlanServicesDto
            {
                Upserts = (services ?? new List<CoveragePlanServiceEntity>())
                    .Select(s => new GARDENOR.LIS.AntiCorruption.DTOs.CoveragePlanMapping.ExternalCoveragePlanServiceDto
                    {
                        ExternalCoveragePlanId = s.CoveragePlan.Id,
                        ExternalServiceId = s.Service.Id,
                        PatientPrice = s.PatientPrice,
                        CoveragePrice = s.InsuranceCoveragePrice
                    })
                    .ToList(),
                ReconcileCoveragePlanIds = coveragePlanIds
            };

            var syncResult = await antiCorruptionService.SyncCoveragePlanServicesAsync(input);
            if (syncResult.IsFailed)
            {
                Logger.LogError("GLAB coverage-plan services sync failed in {handler}: {error}", nameof(MainPriceListServicesUploadedEventHandler), string.Join(", ", syncResult.Errors.Select(e => e.Message)));
            }
            else
            {
                // Value is read with ?. so a successful result that carries no value logs empty
                // counts and does not throw.
                Logger.LogInformation("GLAB coverage-plan services synced from price list: added {Added}, updated {Updated}, deleted {Deleted}, skipped {Skipped}",
                    syncResult.Value?.AddedCount, syncResult.Value?.UpdatedCount, syncResult.Value?.DeletedCount, syncResult.Value?.SkippedCount);
            }
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Error syncing coverage-plan services to GLab in {handler}", nameof(MainPriceListServicesUploadedEventHandler));
        }
    }

    /// <summary>
    /// Builds one new row per service, each with a fresh Guid, a snapshot of the price list (id,
    /// code, name, discount, coverage), a snapshot of the plan (id, code, name, lock flag) and the
    /// prices from CalculateServicePrices. The coverage percentage goes in both inside the snapshot
    /// and as a separate argument.
    /// </summary>
    private List<CoveragePlanServiceEntity> GetCoveragePlanServiceEntity(CoveragePlanEntity coveragePlan, CoveragePlanPriceListValueObject priceList, IReadOnlyCollection<MainPriceListServiceEntity> services)
    {
        return services.Select(s =>
        {
            (decimal patientPrice, decimal coveragePrice, decimal discountedServicePrice, decimal patientPercentage) = CalculateServicePrices(s.ServicePrice, priceList.DiscountPercentage, priceList.CoveragePercentage);
            return CoveragePlanServiceEntity.Create(s.ToCreateCoveragePlanServiceArgs(GuidGenerator.Create(), new CoveragePlanMainPriceListValueObjectArgs
            {
                Id = priceList.PriceListId,
                Code = priceList.PriceListCode,
                Name = priceList.PriceListName,
                DiscountPercentage = priceList.DiscountPercentage,
                CoveragePercentage = priceList.CoveragePercentage
            }, new CreateUpdateCoveragePlanValueObjectArgs()
            {
                Id = coveragePlan.Id,
                Code = coveragePlan.Code,
                Name = coveragePlan.Name,
                LockSynchronization = coveragePlan.LockSynchronization,
            }, patientPrice, coveragePrice, discountedServicePrice, patientPercentage, priceList.CoveragePercentage));
        }).ToList();
    }

    /// <summary>
    /// patientPercentage is returned as a percent, such as 20, not as a fraction, and it and
    /// coveragePercentage sum to 100. Coverage 0 leaves the patient the whole discounted price, and
    /// discount 100 makes every price zero.
    /// </summary>
    private (decimal PatientPrice, decimal CoveragePrice, decimal DiscountedServicePrice, decimal PatientPercentage) CalculateServicePrices(decimal originalServicePrice, decimal discountPercentage, decimal coveragePercentage)
    {
        // Worked example: price 200, discount 10, coverage 80 gives discountedServicePrice 180, patient
        // share 180 * 0.20 = 36, coverage share 180 * 0.80 = 144.
        var discountedServicePrice = originalServicePrice * (1 - (discountPercentage / 100));
        var patientPercentage = (100 - coveragePercentage);
        var patientPrice = discountedServicePrice * (patientPercentage / 100);
        var coveragePrice = discountedServicePrice * (coveragePercentage / 100);

        return (patientPrice, coveragePrice, discountedServicePrice, patientPercentage);
    }

    /// <summary>
    /// Adds TenantId and MainPriceListId to the logging scope data taken from the base.
    /// Dictionary.Add throws if the base already holds either key.
    /// </summary>
    protected override Dictionary<string, string> GetScopeInformation(MainPriceListServicesUploadedLocalEto eventData)
    {
        var scopeInformation = base.GetScopeInformation(eventData);
        scopeInformation.Add("TenantId", eventData.TenantId.ToString());
        scopeInformation.Add("MainPriceListId", eventData.MainPriceListId.ToString());
        return scopeInformation;
    }
}
