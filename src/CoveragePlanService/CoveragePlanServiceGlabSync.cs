#region

using System.Linq;
using System.Transactions;
using GARDENOR.LIS.AntiCorruption.DTOs;
using GARDENOR.LIS.AntiCorruption.DTOs.CoveragePlanMapping;
using GARDENOR.LIS.AntiCorruption.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Linq;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Uow;

#endregion


namespace gardenor.lims.adminpanel.CoveragePlanService;

public class CoveragePlanServiceGlabSync : ITransientDependency {
  private readonly IAsyncQueryableExecuter _asyncExecuter;
  private readonly IAbpLazyServiceProvider _lazyServiceProvider;
  private readonly ILogger<CoveragePlanServiceGlabSync> _logger;
  private readonly ICoveragePlanServiceManager _coveragePlanServiceManager;
  private readonly IUnitOfWorkManager _unitOfWorkManager;

  public CoveragePlanServiceGlabSync(ICoveragePlanServiceManager coveragePlanServiceManager, IUnitOfWorkManager unitOfWorkManager
    , IAsyncQueryableExecuter asyncExecuter, IAbpLazyServiceProvider lazyServiceProvider,
    ILogger<CoveragePlanServiceGlabSync> logger) {
    _coveragePlanServiceManager = coveragePlanServiceManager;
    _unitOfWorkManager = unitOfWorkManager;
    _asyncExecuter = asyncExecuter;
    _lazyServiceProvider = lazyServiceProvider;
    _logger = logger;
  }

  /// <summary>
  /// Resolved only on first use, so the anti-corruption service is not built when this class is
  /// constructed for the query-only methods.
  /// </summary>
  private IAntiCorruptionCoveragePlanService Acl =>
    _lazyServiceProvider.LazyGetRequiredService<IAntiCorruptionCoveragePlanService>();

  /// <summary>
  ///   Finds every coverage plan linked to the supplied price-list whose synchronization is not locked.
  /// </summary>
  public async Task<List<Guid>> GetPlanIdsByPriceListAsync(Guid priceListId) {
    // A service with no main price list can never match. Locked plans are dropped, and Distinct
    // keeps each plan once even when many of its services use the same price list.
    var query = (await _coveragePlanServiceManager.GetQueryableAsync())
      .Where(s => s.MainPriceList != null && s.MainPriceList.Id == priceListId)
      .Where(s => !s.CoveragePlan.LockSynchronization)
      .Select(s => s.CoveragePlan.Id)
      .Distinct();

    return await _asyncExecuter.ToListAsync(query);
  }

  /// <summary>
  ///   Finds every coverage plan linked to the price list for the specified service.
  /// </summary>
  public async Task<List<Guid>> GetPlanIdsByPriceListServiceAsync(Guid priceListId, Guid serviceId) {
    // Same filter as the price-list lookup, narrowed to one service, so at most one row per plan
    // is expected before Distinct.
    var query = (await _coveragePlanServiceManager.GetQueryableAsync())
      .Where(s => s.Service.Id == serviceId && s.MainPriceList != null && s.MainPriceList.Id == priceListId)
      .Where(s => !s.CoveragePlan.LockSynchronization)
      .Select(s => s.CoveragePlan.Id)
      .Distinct();

    return await _asyncExecuter.ToListAsync(query);
  }

  /// <summary>
  ///   Registers a reconcile of the given coverage plans for execution after the current
  ///   unit of work commits successfully. If no unit of work is active, the reconcile is
  ///   started immediately without being awaited via
  ///   <see cref="SyncByCoveragePlanIdsAsync" />.
  /// </summary>
  public void ReconcileOnCompleted(IReadOnlyCollection<Guid>? coveragePlanIds) {
    // Duplicates and a null collection collapse here, so an empty or null input registers nothing.
    var planIds = coveragePlanIds?.Distinct().ToList() ?? [];
    if (planIds.Count == 0) return;

    var uow = _unitOfWorkManager.Current;
    // OnCompleted runs only after the surrounding unit of work commits, so the external system
    // sees saved prices. Without a current unit of work the sync starts at once and the caller
    // does not wait for it.
    if (uow is not null)
      uow.OnCompleted(() => SyncByCoveragePlanIdsAsync(planIds));
    else
      _ = SyncByCoveragePlanIdsAsync(planIds);
  }

  /// <summary>
  ///   Reconciles GLAB's coverage-plan services to exactly match the local set
  ///   of services for the given plans. Runs the query (and the ACL call) inside its own
  ///   unit of work so EF navigation is materialised within a live data context.
  /// </summary>
  public async Task SyncByCoveragePlanIdsAsync(IReadOnlyCollection<Guid>? coveragePlanIds) {
    // Every failure is logged and swallowed, because this may run after commit or unawaited, where
    // an exception would reach no caller.
    try {
      var planIds = coveragePlanIds?.Distinct().ToList() ?? [];
      if (planIds.Count == 0) return;

      // A new unit of work is needed because the caller's one may already be completed when this
      // runs from OnCompleted.
      using var uow = _unitOfWorkManager.Begin(requiresNew: true);
      var query = (await _coveragePlanServiceManager.GetQueryableAsync())
                  .Where(s => planIds.Contains(s.CoveragePlan.Id));

      var services = await _asyncExecuter.ToListAsync(query);

      // Upserts hold every local service of the listed plans. ReconcileCoveragePlanIds tells the
      // external side which plans to make match exactly, so a plan listed with no services still
      // takes part in the reconcile.
      var input = new SyncCoveragePlanServicesDto {
        Upserts = services.Select(s => new ExternalCoveragePlanServiceDto {
          ExternalCoveragePlanId = s.CoveragePlan.Id,
          ExternalServiceId = s.Service.Id,
          PatientPrice = s.PatientPrice,
          CoveragePrice = s.InsuranceCoveragePrice
        }).ToList(),
        ReconcileCoveragePlanIds = planIds
      };
      
      var result = await Acl.SyncCoveragePlanServicesAsync(input);

      // A failed result is logged only. The unit of work is still completed below, since nothing
      // here is written locally.
      if (result.IsFailed)
        _logger.LogError("GLAB coverage-plan services reconcile failed for plans [{Plans}]: {Error}",
          string.Join(",", planIds), string.Join(", ", result.Errors.Select(e => e.Message)));
      else
        _logger.LogInformation(
          "GLAB coverage-plan services reconciled: added {Added}, updated {Updated}, deleted {Deleted}, skipped {Skipped}",
          result.Value?.AddedCount, result.Value?.UpdatedCount,
          result.Value?.DeletedCount, result.Value?.SkippedCount);

      // Reached only when no exception was thrown. Disposing without completing rolls the unit of
      // work back.
      await uow.CompleteAsync();
    }
    catch (Exception ex) {
      _logger.LogError(ex, "Error reconciling coverage-plan services to GLab");
    }
  }
}
