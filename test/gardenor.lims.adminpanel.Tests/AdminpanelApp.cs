using System.Net.Http.Json;
using System.Text.Json;
using Xunit;

namespace gardenor.lims.adminpanel.Tests;

/// <summary>
/// Starts the program itself, as the README's start command does, on a free port, and talks to it
/// over HTTP, with its own event queue so that a program started by hand does not take its events.
/// PostgreSQL and RabbitMQ must be running (scripts/start-services.sh).
/// </summary>
public sealed class AdminpanelApp : IAsyncLifetime
{
    public string Url { get; } = $"http://localhost:{FreePort()}";

    public HttpClient Client { get; }

    public AdminpanelApp()
    {
        Client = new HttpClient { BaseAddress = new Uri(Url) };
    }

    private static int FreePort()
    {
        var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        listener.Start();
        var port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public async Task InitializeAsync()
    {
        var entryPoint = typeof(Program).Assembly.EntryPoint!;
        var run = Task.Run(() => entryPoint.Invoke(null, new object[] { new[] { "--urls", Url, "--RabbitMQ:EventBus:ClientName=adminpanel.tests" } }));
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
