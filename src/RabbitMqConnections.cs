/*
 * Keeps named RabbitMQ connection factories in a dictionary that is seeded with a "Default" entry
 * when constructed. A lookup by name falls back to that Default factory when the name is absent.
 */
using System.Diagnostics.CodeAnalysis;
using RabbitMQ.Client;
using Volo.Abp;

namespace gardenor.lims.adminpanel;

public class RabbitMqConnections : Dictionary<string, ConnectionFactory>
{
    public const string DefaultConnectionName = "Default";

    [NotNull]
    public ConnectionFactory Default
    {
        get => base[DefaultConnectionName];
        // Check.NotNull rejects a null value, so the Default entry can be replaced but not set to
        // null.
        set => base[DefaultConnectionName] = Check.NotNull(value, nameof(value));
    }

    public RabbitMqConnections()
    {
        Default = new ConnectionFactory();
    }

    /// <summary>
    /// Returns the matching factory, or Default when the name has no entry.
    /// </summary>
    public ConnectionFactory GetOrDefault(string connectionName)
    {
        return TryGetValue(connectionName, out var connection) ? connection : Default;
    }
}
