/*
 * Turns every closed IDistributedEventHandler service registration in the container into a list of
 * event types, which the bus binds and consumes at startup.
 */
using gardenor.lims.adminpanel;
using gardenor.lims.EventBus;
using Volo.Abp.EventBus.Distributed;
using Volo.Abp.Modularity;

namespace gardenor.lims.shared;

/// <summary>
/// Configures the RabbitMQ event bus from the "RabbitMQ" section and starts consuming the events
/// that the registered distributed event handlers take.
/// </summary>
public class sharedApplicationModule : AbpModule
{
    private List<Type> HandledEventTypes = new();

    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        var configuration = context.Services.GetConfiguration();
        Configure<AbpRabbitMqOptions>(configuration.GetSection("RabbitMQ"));
        Configure<AbpRabbitMqEventBusOptions>(configuration.GetSection("RabbitMQ:EventBus"));
    }

    public override void PostConfigureServices(ServiceConfigurationContext context)
    {
        // PostConfigureServices runs after every module's ConfigureServices, so all handler
        // registrations are present; Distinct keeps an event type once even when several handlers
        // take it.
        HandledEventTypes = context.Services
            .Select(d => d.ServiceType)
            .Where(t => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IDistributedEventHandler<>))
            .Select(t => t.GenericTypeArguments[0])
            .Distinct()
            .ToList();
    }

    public override async Task OnApplicationInitializationAsync(ApplicationInitializationContext context)
    {
        // Resolves the singleton bus and starts consuming only after the service provider is
        // built.
        await context.ServiceProvider.GetRequiredService<RabbitMqDistributedEventBus>().StartConsumingAsync(HandledEventTypes);
    }
}
