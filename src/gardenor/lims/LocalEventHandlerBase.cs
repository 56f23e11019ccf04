using Volo.Abp.EventBus;

namespace gardenor.lims;

/// <summary>
/// Base of the local event handlers: each event runs as the tenant its TenantId names (Guid.Empty
/// is the host).
/// </summary>
public abstract class LocalEventHandlerBase<THandler, TEto> : EventHandlerBase<THandler, TEto>, ILocalEventHandler<TEto>
{
    public virtual Task HandleEventAsync(TEto eventData)
    {
        var tenantId = eventData!.GetType().GetProperty("TenantId")?.GetValue(eventData) as Guid?;
        tenantId = tenantId == Guid.Empty ? null : tenantId;
        return RunAsync(eventData, tenantId, null, () => ProcessEventAsync(eventData, CurrentTenant.Name));
    }

    public abstract Task ProcessEventAsync(TEto eventData, string tenantName);
}
