/*
 * Publishing goes from PublishAsync, which either defers to the unit of work or sends at once, to
 * SendAsync, which serializes the event and publishes it under ChannelLock. Consuming needs one
 * call to StartConsumingAsync once the handled event types are known; it fills EventTypes, which
 * HandleMessageAsync later reads to turn routing keys back into types. A single lazily opened
 * connection serves both the publish channel and the consumer channel, and each message is acked
 * or nacked by hand.
 */
using System.Text.Json;
using gardenor.lims.adminpanel;
using RabbitMQ.Client;
using RabbitMQ.Client.Events;
using Volo.Abp.DependencyInjection;
using Volo.Abp.EventBus;
using Volo.Abp.EventBus.Distributed;
using Volo.Abp.Uow;

namespace gardenor.lims.EventBus;

/// <summary>
/// The distributed event bus on RabbitMQ. An event goes to the configured exchange as JSON with
/// its event name as routing key, after the current unit of work commits. One queue, named by the
/// client name, is bound for every event a registered handler takes; each message is handled in a
/// new scope and unit of work.
/// </summary>
public class RabbitMqDistributedEventBus : IDistributedEventBus, ISingletonDependency, IAsyncDisposable
{
    /// <summary>
    /// Web defaults mean camelCase property names and case-insensitive matching when reading, so
    /// senders and receivers must agree on these settings.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web);

    private readonly AbpRabbitMqOptions RabbitMqOptions;
    private readonly AbpRabbitMqEventBusOptions EventBusOptions;
    private readonly IUnitOfWorkManager UnitOfWorkManager;
    private readonly ILogger<RabbitMqDistributedEventBus> Logger;
    /// <summary>
    /// A single permit lets only one send use PublishChannel at a time, and it also keeps the lazy
    /// creation of that channel from running twice.
    /// </summary>
    private readonly SemaphoreSlim ChannelLock = new(1, 1);
    /// <summary>
    /// Maps each event name to its CLR type; it is written by StartConsumingAsync and read for
    /// every received message.
    /// </summary>
    private readonly Dictionary<string, Type> EventTypes = new();
    private IConnection? Connection;
    private IChannel? PublishChannel;
    private IChannel? ConsumerChannel;

    public RabbitMqDistributedEventBus(
        IOptions<AbpRabbitMqOptions> rabbitMqOptions,
        IOptions<AbpRabbitMqEventBusOptions> eventBusOptions,
        IUnitOfWorkManager unitOfWorkManager,
        ILogger<RabbitMqDistributedEventBus> logger)
    {
        RabbitMqOptions = rabbitMqOptions.Value;
        EventBusOptions = eventBusOptions.Value;
        UnitOfWorkManager = unitOfWorkManager;
        Logger = logger;
    }

    public Task PublishAsync<TEvent>(TEvent eventData, bool onUnitOfWorkComplete = true, bool useOutbox = true)
        where TEvent : class =>
        PublishAsync(typeof(TEvent), eventData, onUnitOfWorkComplete, useOutbox);

    public Task PublishAsync(Type eventType, object eventData, bool onUnitOfWorkComplete = true, bool useOutbox = true)
    {
        // With an ambient unit of work, the send is registered to run only after that unit
        // completes, so a rolled-back unit publishes nothing and the returned task is already
        // finished.
        if (onUnitOfWorkComplete && UnitOfWorkManager.Current != null)
        {
            UnitOfWorkManager.Current.OnCompleted(() => SendAsync(eventType, eventData));
            return Task.CompletedTask;
        }

        return SendAsync(eventType, eventData);
    }

    private async Task SendAsync(Type eventType, object eventData)
    {
        // Uses the same name function as StartConsumingAsync, so a published event's routing key
        // matches the binding of the queue that consumes it.
        var eventName = EventNameAttribute.GetNameOrDefault(eventType);
        // Serialization happens before the lock is taken, so only the channel work is serialized
        // between callers.
        var body = JsonSerializer.SerializeToUtf8Bytes(eventData, eventType, JsonOptions);
        await ChannelLock.WaitAsync();
        try
        {
            PublishChannel ??= await (await GetConnectionAsync()).CreateChannelAsync();
            await DeclareExchangeAsync(PublishChannel);
            var properties = new BasicProperties { ContentType = "application/json", DeliveryMode = DeliveryModes.Persistent };
            // Mandatory is false, so the broker drops a message that no bound queue matches,
            // without any error.
            await PublishChannel.BasicPublishAsync(EventBusOptions.ExchangeName, eventName, false, properties, body);
        }
        finally
        {
            // Releasing in finally keeps a failed publish from leaving the lock held for every
            // later send.
            ChannelLock.Release();
        }
    }

    /// <summary>
    /// Binds the client's queue to the given event types and starts handling its messages.
    /// </summary>
    public async Task StartConsumingAsync(IEnumerable<Type> eventTypes)
    {
        foreach (var eventType in eventTypes)
        {
            // The indexer overwrites an entry, so when two types share an event name, the later
            // one wins.
            EventTypes[EventNameAttribute.GetNameOrDefault(eventType)] = eventType;
        }

        ConsumerChannel = await (await GetConnectionAsync()).CreateChannelAsync();
        await DeclareExchangeAsync(ConsumerChannel);
        // The queue is durable, not exclusive and not auto-deleted, so it survives restarts, and
        // instances with the same ClientName share it as competing consumers.
        await ConsumerChannel.QueueDeclareAsync(EventBusOptions.ClientName, durable: true, exclusive: false, autoDelete: false);
        foreach (var eventName in EventTypes.Keys)
        {
            await ConsumerChannel.QueueBindAsync(EventBusOptions.ClientName, EventBusOptions.ExchangeName, eventName);
        }

        if (EventBusOptions.PrefetchCount.HasValue)
        {
            // Zero means no byte limit; PrefetchCount caps the unacknowledged messages for this
            // consumer.
            await ConsumerChannel.BasicQosAsync(0, EventBusOptions.PrefetchCount.Value, false);
        }

        var consumer = new AsyncEventingBasicConsumer(ConsumerChannel);
        consumer.ReceivedAsync += (_, message) => HandleMessageAsync(message);
        await ConsumerChannel.BasicConsumeAsync(EventBusOptions.ClientName, autoAck: false, consumer);
    }

    private async Task HandleMessageAsync(BasicDeliverEventArgs message)
    {
        try
        {
            // A routing key with no known type skips handling, yet the message is still acked
            // below and so dropped.
            if (EventTypes.TryGetValue(message.RoutingKey, out var eventType))
            {
                var eventData = JsonSerializer.Deserialize(message.Body.Span, eventType, JsonOptions)!;
                var handlerType = typeof(IDistributedEventHandler<>).MakeGenericType(eventType);
                // A new transactional unit, separate from any ambient one, wraps all handlers of
                // one message; the handlers are resolved from its service provider.
                using var unitOfWork = UnitOfWorkManager.Begin(requiresNew: true, isTransactional: true);
                foreach (var handler in unitOfWork.ServiceProvider.GetServices(handlerType))
                {
                    await (Task)handlerType.GetMethod(nameof(IDistributedEventHandler<object>.HandleEventAsync))!.Invoke(handler, new[] { eventData })!;
                }

                // The unit is completed only after every handler has succeeded; an exception skips
                // this, so disposal discards the handlers' changes.
                await unitOfWork.CompleteAsync();
            }

            await ConsumerChannel!.BasicAckAsync(message.DeliveryTag, false);
        }
        catch (Exception exception)
        {
            Logger.LogError(exception, "Handling event {EventName} failed", message.RoutingKey);
            // Requeue is false, so a failed message is not redelivered to this queue.
            await ConsumerChannel!.BasicNackAsync(message.DeliveryTag, false, false);
        }
    }

    private Task DeclareExchangeAsync(IChannel channel) =>
        channel.ExchangeDeclareAsync(EventBusOptions.ExchangeName, EventBusOptions.GetExchangeTypeOrDefault(), durable: true);

    /// <summary>
    /// The first caller opens the connection, using the configured connection name or the default
    /// one and ClientName as the client name; later calls reuse it.
    /// </summary>
    private async Task<IConnection> GetConnectionAsync() =>
        Connection ??= await RabbitMqOptions.Connections.GetOrDefault(EventBusOptions.ConnectionName ?? RabbitMqConnections.DefaultConnectionName).CreateConnectionAsync(EventBusOptions.ClientName);

    public async ValueTask DisposeAsync()
    {
        if (Connection != null)
        {
            await Connection.CloseAsync();
        }
    }
}
