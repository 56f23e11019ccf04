using System.Net.Http.Json;
using System.Text.Json;
using Xunit;

namespace gardenor.lims.adminpanel.Tests;

/// <summary>
/// Starts the program itself, as the README's start command does, on a test port, and talks to it
/// over HTTP. PostgreSQL must be running (scripts/start-services.sh).
/// </summary>
public sealed class AdminpanelApp : IAsyncLifetime
{
    public const string Url = "http://localhost:5081";

    public HttpClient Client { get; } = new() { BaseAddress = new Uri(Url) };

    public async Task InitializeAsync()
    {
        var entryPoint = typeof(Program).Assembly.EntryPoint!;
        var run = Task.Run(() => entryPoint.Invoke(null, new object[] { new[] { "--urls", Url } }));
        for (var attempt = 0; attempt < 120; attempt++)
        {
            if (run.IsCompleted)
            {
                await run;
                throw new InvalidOperationException("The program stopped while starting.");
            }

            try
            {
                await Client.GetAsync("/api/app/title/titles-select-two-list");
                return;
            }
            catch (HttpRequestException)
            {
                await Task.Delay(500);
            }
        }

        throw new TimeoutException("The program did not start.");
    }

    public Task DisposeAsync() => Task.CompletedTask;

    public static async Task<JsonElement> ReadAsync(HttpResponseMessage response) =>
        (await response.Content.ReadFromJsonAsync<JsonElement>())!;

    // The value of a successful ResultDto.
    public static async Task<JsonElement> ValueAsync(HttpResponseMessage response)
    {
        var body = await ReadAsync(response);
        Assert.True(body.GetProperty("isSuccess").GetBoolean(), body.ToString());
        return body.GetProperty("value");
    }
}

[CollectionDefinition(Name)]
public class AppCollection : ICollectionFixture<AdminpanelApp>
{
    public const string Name = "app";
}
