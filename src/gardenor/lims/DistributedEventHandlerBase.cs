using Volo.Abp.DependencyInjection;
using Volo.Abp.EventBus.Distributed;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Uow;

namespace gardenor.lims;

/// <summary>
/// Base of the handlers of other services' events: each event runs in a log scope from
/// GetScopeInformation, under the TenantName it carries, in a unit of work; a failure is logged
/// and rethrown.
/// </summary>
public abstract class DistributedEventHandlerBase<THandler, TEto> : IDistributedEventHandler<TEto>, ITransientDependency
{
    public IAbpLazyServiceProvider LazyServiceProvider { get; set; }

    protected ILogger Logger => LazyServiceProvider.LazyGetService<ILogger>(provider =>
        provider.GetRequiredService<ILoggerFactory>().CreateLogger(typeof(THandler).FullName!));

    public virtual async Task HandleEventAsync(TEto eventData)
    {
        var currentTenant = LazyServiceProvider.LazyGetRequiredService<ICurrentTenant>();
        var tenantName = eventData!.GetType().GetProperty("TenantName")?.GetValue(eventData) as string;
        using (Logger.BeginScope(GetScopeInformation(eventData)))
        using (currentTenant.Change(currentTenant.Id, string.IsNullOrEmpty(tenantName) ? null : tenantName))
        {
            try
            {
                using var unitOfWork = LazyServiceProvider.LazyGetRequiredService<IUnitOfWorkManager>().Begin();
                await ProcessEventAsync(eventData);
                await unitOfWork.CompleteAsync();
            }
            catch (Exception exception)
            {
                Logger.LogError(exception, "{Handler} failed on {Event}", typeof(THandler).Name, typeof(TEto).Name);
                throw;
            }
        }
    }

    public abstract Task ProcessEventAsync(TEto eventData);

    protected virtual Dictionary<string, string> GetScopeInformation(TEto eventData) =>
        new() { ["EventHandler"] = typeof(THandler).Name };
}
