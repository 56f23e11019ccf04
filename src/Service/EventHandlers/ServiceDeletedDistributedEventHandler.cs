/*
 * Deletes the services whose codes match the analysis ids in a GLAB delete event.
 * ProcessEventAsync looks up each id as a service code and logs the ones that are not found. It
 * then passes the entity ids of the found ones to ServiceManager.DeleteManyAsync in one call, so a
 * partly unknown list still deletes the known part. An empty list, no matches or a failed delete
 * is logged and ends the handler without throwing; an exception is logged and rethrown.
 * GetScopeInformation puts the tenant and the requested ids into the logging scope.
 */
using GARDENOR.LIS.GLABSync.Model.Events;
using Volo.Abp.EventBus;
using Volo.Abp.EventBus.Distributed;
using Microsoft.Extensions.Logging;
using Volo.Abp.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Modularity;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Uow;

namespace gardenor.lims.adminpanel.Service.EventHandlers;

public class ServiceDeletedDistributedEventHandler :
    DistributedEventHandlerBase<ServiceDeletedDistributedEventHandler,GlabDeletedAnalysisEto>
{
    
    private readonly IServiceManager ServiceManager;

    public ServiceDeletedDistributedEventHandler(
        IServiceManager serviceManager)
    {
        ServiceManager = serviceManager;
    }

    [UnitOfWork]
    public override async Task ProcessEventAsync(GlabDeletedAnalysisEto eventData)
    {
        // The try covers every step, so any exception is logged with this handler's context before
        // it leaves.
        try
        {
            // Validate input
            if (eventData.AnalysisIdList == null || eventData.AnalysisIdList.Count == 0)
            {
                Logger.LogWarning("No Analysis IDs provided for deletion, Service : {service}, Method : {method}", 
                    nameof(ServiceDeletedDistributedEventHandler), nameof(ProcessEventAsync));
                // A null or empty list returns before any lookup or delete is attempted.
                return;
            }

            // Fetch the services one at a time: the unit of work's database context runs one query
            // at a time.
            var results = new List<(int Code, Result<ServiceEntity?> Result)>();
            // Duplicate ids are looked up twice, and their entity id then appears twice in
            // serviceIds; for example [5, 5] yields two entries for the same service.
            foreach (var code in eventData.AnalysisIdList)
            {
                // The tuple keeps the requested int code beside its result, so a missing service
                // can be reported by the code that was asked for.
                results.Add((code, await ServiceManager.GetByCodeAsync(code.ToString())));
            }

            // Log failures
            results
                .Where(x => !x.Result.IsSuccess || x.Result.Value == null)
                .ToList()
                .ForEach(x => Logger.LogWarning("Service with code {code} not found", x.Code));

            // Extract service IDs
            var serviceIds = results
                .Where(x => x.Result.IsSuccess && x.Result.Value != null)
                .Select(x => x.Result.Value.Id)
                .ToList();

            // Reached when no requested code matched; for example [7, 8] with neither known gives
            // two not-found warnings, then this one listing "7, 8".
            if (serviceIds.Count == 0)
            {
                Logger.LogWarning("No valid services found for deletion. Requested codes: {codes}, Service : {service}, Method : {method}", 
                    string.Join(", ", eventData.AnalysisIdList),
                    nameof(ServiceDeletedDistributedEventHandler), nameof(ProcessEventAsync));
                return;
            }

            // Delete all valid services
            var deleteResult = await ServiceManager.DeleteManyAsync(serviceIds);
            
            // A failed delete is logged with the result's errors but not thrown, so the handler
            // completes normally.
            if (deleteResult.IsSuccess)
            {
                Logger.LogInformation("Successfully deleted {count} service(s), Service : {service}, Method : {method}", 
                    serviceIds.Count, nameof(ServiceDeletedDistributedEventHandler), nameof(ProcessEventAsync));
            }
            else
            {
                Logger.LogError("Failed to delete services. Error: {error}, Service : {service}, Method : {method}", 
                    deleteResult.Errors, nameof(ServiceDeletedDistributedEventHandler), nameof(ProcessEventAsync));
            }   
        }
        catch (Exception e)
        {
            Logger.LogError(e, "Exception occurred during service deletion, Service : {service}, Method : {method}", 
                nameof(ServiceDeletedDistributedEventHandler), nameof(ProcessEventAsync));
            // The bare throw passes the exception on to the caller with its original stack trace,
            // after the log entry above.
            throw;
        }
    }

    /// <summary>
    /// Unlike ProcessEventAsync, this tolerates a null list by recording an empty string and a
    /// count of "0"; for example [3, 9] gives "3, 9" and "2".
    /// </summary>
    protected override Dictionary<string, string> GetScopeInformation(GlabDeletedAnalysisEto eventData)
    {
        var baseInfo = base.GetScopeInformation(eventData);
        baseInfo.Add(nameof(eventData.TenantName), eventData.TenantName);
        baseInfo.Add("AnalysisIdList", string.Join(", ", eventData.AnalysisIdList ?? new List<int>()));
        baseInfo.Add("AnalysisCount", eventData.AnalysisIdList?.Count.ToString() ?? "0");
        
        return baseInfo;
    }
}
