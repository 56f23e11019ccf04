using Volo.Abp.EventBus.Distributed;

namespace gardenor.lims;

/// <summary>
/// Base of the handlers of other services' events: each event runs under the TenantName it
/// carries.
/// </summary>
public abstract class DistributedEventHandlerBase<THandler, TEto> : EventHandlerBase<THandler, TEto>, IDistributedEventHandler<TEto>
{
    public virtual Task HandleEventAsync(TEto eventData)
    {
        var tenantName = eventData!.GetType().GetProperty("TenantName")?.GetValue(eventData) as string;
        return RunAsync(eventData, CurrentTenant.Id, string.IsNullOrEmpty(tenantName) ? null : tenantName,
            () => ProcessEventAsync(eventData));
    }

    public abstract Task ProcessEventAsync(TEto eventData);
}
