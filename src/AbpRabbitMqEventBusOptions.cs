/*
 * Holds settings for a RabbitMQ event bus: connection and client names, exchange name and type,
 * and an optional prefetch count. The exchange type falls back to "direct" when it is unset.
 */
namespace gardenor.lims.adminpanel;

public class AbpRabbitMqEventBusOptions
{
    public const string DefaultExchangeType = "direct";

    public string ConnectionName { get; set; }

    public string ClientName { get; set; }

    public string ExchangeName { get; set; }

    public string ExchangeType { get; set; }

    public ushort? PrefetchCount { get; set; }

    public string GetExchangeTypeOrDefault()
    {
        return string.IsNullOrEmpty(ExchangeType) ? DefaultExchangeType : ExchangeType;
    }
}
