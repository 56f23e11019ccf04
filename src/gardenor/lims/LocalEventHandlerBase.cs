using Volo.Abp.DependencyInjection;
using Volo.Abp.EventBus;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Uow;

namespace gardenor.lims;

/// <summary>
/// Base of the local event handlers: each event runs in a log scope from GetScopeInformation, as
/// the tenant its TenantId names (Guid.Empty is the host), in a unit of work; a failure is logged
/// and rethrown.
/// </summary>
public abstract class LocalEventHandlerBase<THandler, TEto> : ILocalEventHandler<TEto>, ITransientDependency
{
    public IAbpLazyServiceProvider LazyServiceProvider { get; set; }

    protected ILogger Logger => LazyServiceProvider.LazyGetService<ILogger>(provider =>
        provider.GetRequiredService<ILoggerFactory>().CreateLogger(typeof(THandler).FullName!));

    public virtual async Task HandleEventAsync(TEto eventData)
    {
        var currentTenant = LazyServiceProvider.LazyGetRequiredService<ICurrentTenant>();
        var tenantId = eventData!.GetType().GetProperty("TenantId")?.GetValue(eventData) as Guid?;
        using (Logger.BeginScope(GetScopeInformation(eventData)))
        using (currentTenant.Change(tenantId == Guid.Empty ? null : tenantId))
        {
            try
            {
                using var unitOfWork = LazyServiceProvider.LazyGetRequiredService<IUnitOfWorkManager>().Begin();
                await ProcessEventAsync(eventData, currentTenant.Name);
                await unitOfWork.CompleteAsync();
            }
            catch (Exception exception)
            {
                Logger.LogError(exception, "{Handler} failed on {Event}", typeof(THandler).Name, typeof(TEto).Name);
                throw;
            }
        }
    }

    public abstract Task ProcessEventAsync(TEto eventData, string tenantName);

    protected virtual Dictionary<string, string> GetScopeInformation(TEto eventData) =>
        new() { ["EventHandler"] = typeof(THandler).Name };
}
