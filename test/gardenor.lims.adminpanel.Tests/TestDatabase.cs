/*
 * Gives tests direct SQL access to the program's PostgreSQL database through Npgsql. The
 * connection string comes from the environment variable when it is set, and otherwise from
 * appsettings.json; it is read once, when the class is first used. Each call opens its own
 * connection and disposes of it, together with its command and reader, when the call returns.
 */
using System.Text.Json;
using Npgsql;

namespace gardenor.lims.adminpanel.Tests;

/// <summary>
/// The program's database (ConnectionStrings:Default of its appsettings.json, or the environment's
/// ConnectionStrings__Default as the program reads it), for records that no endpoint serves yet.
/// </summary>
public static class TestDatabase
{
    private static readonly string ConnectionString = Environment.GetEnvironmentVariable("ConnectionStrings__Default")
        ?? JsonDocument.Parse(File.ReadAllText("appsettings.json")).RootElement.GetProperty("ConnectionStrings").GetProperty("Default").GetString()!;

    public static async Task ExecuteAsync(string sql, params (string Name, object Value)[] parameters)
    {
        await using var connection = new NpgsqlConnection(ConnectionString);
        await connection.OpenAsync();
        await using var command = Command(connection, sql, parameters);
        await command.ExecuteNonQueryAsync();
    }

    // Each row as column name to value.
    public static async Task<List<Dictionary<string, object>>> QueryAsync(string sql, params (string Name, object Value)[] parameters)
    {
        await using var connection = new NpgsqlConnection(ConnectionString);
        await connection.OpenAsync();
        await using var command = Command(connection, sql, parameters);
        await using var reader = await command.ExecuteReaderAsync();
        var rows = new List<Dictionary<string, object>>();
        while (await reader.ReadAsync())
        {
            // Builds one dictionary per row, keyed by column name. A result with two columns of
            // the same name would make ToDictionary throw.
            rows.Add(Enumerable.Range(0, reader.FieldCount).ToDictionary(reader.GetName, reader.GetValue));
        }

        return rows;
    }

    private static NpgsqlCommand Command(NpgsqlConnection connection, string sql, (string Name, object Value)[] parameters)
    {
        var command = new NpgsqlCommand(sql, connection);
        foreach (var (name, value) in parameters)
        {
            // Parameters are bound by name, so the sql refers to them by those names, and their
            // database types are inferred from the values.
            command.Parameters.AddWithValue(name, value);
        }

        return command;
    }
}
