using System.Text.Json;
using RabbitMQ.Client;

namespace gardenor.lims.adminpanel.Tests;

/// <summary>
/// A temporary queue bound to the program's exchange for one event name, to read back what the
/// program publishes.
/// </summary>
public sealed class EventQueue : IAsyncDisposable
{
    private readonly IConnection Connection;
    private readonly IChannel Channel;
    private readonly string QueueName;

    private EventQueue(IConnection connection, IChannel channel, string queueName)
    {
        Connection = connection;
        Channel = channel;
        QueueName = queueName;
    }

    public static async Task<EventQueue> BindAsync(string eventName)
    {
        var connection = await new ConnectionFactory { HostName = "localhost" }.CreateConnectionAsync();
        var channel = await connection.CreateChannelAsync();
        await channel.ExchangeDeclareAsync("gardenor.lims", "direct", durable: true);
        var queue = await channel.QueueDeclareAsync();
        await channel.QueueBindAsync(queue.QueueName, "gardenor.lims", eventName);
        return new EventQueue(connection, channel, queue.QueueName);
    }

    // Sends an event to the program as another service does: JSON with web defaults, on the
    // exchange, with the event name as routing key.
    public static async Task PublishAsync(string eventName, object eventData)
    {
        await using var connection = await new ConnectionFactory { HostName = "localhost" }.CreateConnectionAsync();
        await using var channel = await connection.CreateChannelAsync();
        await channel.ExchangeDeclareAsync("gardenor.lims", "direct", durable: true);
        var body = JsonSerializer.SerializeToUtf8Bytes(eventData, new JsonSerializerOptions(JsonSerializerDefaults.Web));
        await channel.BasicPublishAsync("gardenor.lims", eventName, false, new BasicProperties { ContentType = "application/json" }, body);
    }

    // The next message whose body matches, waiting up to ten seconds.
    public async Task<JsonElement> NextAsync(Func<JsonElement, bool> match)
    {
        for (var attempt = 0; attempt < 100; attempt++)
        {
            var message = await Channel.BasicGetAsync(QueueName, autoAck: true);
            if (message == null)
            {
                await Task.Delay(100);
                continue;
            }

            var body = JsonDocument.Parse(message.Body).RootElement;
            if (match(body))
            {
                return body;
            }
        }

        throw new TimeoutException("No matching event arrived.");
    }

    public async ValueTask DisposeAsync()
    {
        await Channel.CloseAsync();
        await Connection.CloseAsync();
    }
}
