using Volo.Abp.DependencyInjection;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Uow;

namespace gardenor.lims;

/// <summary>
/// What the local and distributed handler bases share: each event runs in a log scope from
/// GetScopeInformation, as the given tenant, in a unit of work; a failure is logged and rethrown.
/// </summary>
public abstract class EventHandlerBase<THandler, TEto> : ITransientDependency
{
    public IAbpLazyServiceProvider LazyServiceProvider { get; set; }

    protected ILogger Logger => LazyServiceProvider.LazyGetService<ILogger>(provider =>
        provider.GetRequiredService<ILoggerFactory>().CreateLogger(typeof(THandler).FullName!));

    protected ICurrentTenant CurrentTenant => LazyServiceProvider.LazyGetRequiredService<ICurrentTenant>();

    protected async Task RunAsync(TEto eventData, Guid? tenantId, string? tenantName, Func<Task> process)
    {
        using (Logger.BeginScope(GetScopeInformation(eventData)))
        using (CurrentTenant.Change(tenantId, tenantName))
        {
            try
            {
                using var unitOfWork = LazyServiceProvider.LazyGetRequiredService<IUnitOfWorkManager>().Begin();
                await process();
                await unitOfWork.CompleteAsync();
            }
            catch (Exception exception)
            {
                Logger.LogError(exception, "{Handler} failed on {Event}", typeof(THandler).Name, typeof(TEto).Name);
                throw;
            }
        }
    }

    protected virtual Dictionary<string, string> GetScopeInformation(TEto eventData) =>
        new() { ["EventHandler"] = typeof(THandler).Name };
}
