/*
 * Wraps a set of named RabbitMQ connections that the constructor creates and no setter can
 * replace.
 */
namespace gardenor.lims.adminpanel;

public class AbpRabbitMqOptions
{
    public RabbitMqConnections Connections { get; }

    public AbpRabbitMqOptions()
    {
        Connections = new RabbitMqConnections();
    }
}
