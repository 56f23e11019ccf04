/*
 * Publishes analysis events to the program with EventQueue.PublishAsync, then polls HTTP endpoints
 * through EventuallyAsync until the handler's effect is visible. Created analyses become services
 * found by code. SystemDefaultListAndPlanAsync first makes sure a "System Default" price list and
 * coverage plan exist, and the first test checks that a created service is priced on both. Other
 * tests cover profiles with child analyses, the active flag, updates of services found by code,
 * the re-sending of unknown updates as creates on the exchange, and deletes that also remove
 * price-list rows. Pricing supplies the ids, unique names and price-list setup.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Xunit;

namespace gardenor.lims.adminpanel.Tests;

/// <summary>
/// GLAB sync's analysis events sent to the program through RabbitMQ. A service made from one keeps
/// the GLAB analysis id as its code.
/// </summary>
[Collection(AppCollection.Name)]
public class GlabAnalysisTests
{
    /// <summary>
    /// The routing key is this namespace-qualified prefix followed by an event class name, such as
    /// GlabCreateAnalysisEto.
    /// </summary>
    private const string Events = "GARDENOR.LIS.GLABSync.Model.Events.";
    private readonly HttpClient Client;
    private readonly Pricing Pricing;

    public GlabAnalysisTests(AdminpanelApp app)
    {
        Client = app.Client;
        Pricing = new Pricing(app.Client);
    }

    /// <summary>
    /// The upper bound of Random.Next is exclusive, so ids fall in [1,000,000,000, int.MaxValue).
    /// Every id has ten digits, which keeps service codes apart from those of other tests.
    /// </summary>
    private static int NewAnalysisId() => Random.Shared.Next(1_000_000_000, int.MaxValue);

    /// <summary>
    /// Builds the event body. hisCode is "GH" plus the id, and isProfile is true exactly when child
    /// ids are passed; for example, Analysis(5, "X", Laboratory, 1, 2) is a profile with two
    /// children. isActive is always true here.
    /// </summary>
    private static object Analysis(int analysisId, string name, int analysisType = Pricing.External, params int[] childAnalyses) => new
    {
        analysisId, analysisName = name, hisCode = "GH" + analysisId, analysisType, childAnalyses,
        isActive = true, isPrintable = true, isProfile = childAnalyses.Length > 0, tenantName = "",
    };

    // What read returns once it meets the condition, reading for up to ten seconds while the event
    // is handled.
    public static async Task<T> EventuallyAsync<T>(Func<Task<T>> read, Func<T, bool> done)
    {
        // The loop has no bound of its own. It returns when done holds or on attempt 50, so read
        // runs at most 51 times, with up to 50 pauses of 200 ms (ten seconds).
        for (var attempt = 0; ; attempt++)
        {
            var value = await read();
            if (done(value) || attempt == 50)
            {
                // On the last attempt the value is returned even if done is false, so the caller's
                // asserts report the failure with that value.
                return value;
            }

            // The pause comes only after a failed read, so a value that is ready at once returns
            // with no delay.
            await Task.Delay(200);
        }
    }

    // The main price list or coverage plan named "System Default", made when missing.
    private async Task<string> SystemDefaultAsync(string url, Func<Task<string>> create)
    {
        // ReadAsync is used here, and its result carries isSuccess. When isSuccess is missing or
        // false, create runs and its id is returned instead. "%20" encodes the space in the name.
        var found = await AdminpanelApp.ReadAsync(await Client.GetAsync($"{url}?name=System%20Default"));
        return found.TryGetProperty("isSuccess", out var isSuccess) && isSuccess.GetBoolean() ? Pricing.Id(found.GetProperty("value")) : await create();
    }

    private async Task<(string List, string Plan)> SystemDefaultListAndPlanAsync()
    {
        // The price list is created only when the lookup finds none, with code "SystemDefault" and
        // the shared name.
        var list = await SystemDefaultAsync("/api/app/main-price-list/main-price-list-by-name", async () => Pricing.Id(await AdminpanelApp.ValueAsync(
            await Client.PostAsJsonAsync("/api/app/main-price-list", new { code = "SystemDefault", name = "System Default", note = "", activeStatus = true }))));
        // The plan is made over the list just found or created. Its result is turned into a string
        // to match the id type that the lookup path returns.
        var plan = await SystemDefaultAsync("/api/app/coverage-plan/coverage-plan-by-name", async () =>
            (await Pricing.CoveragePlanAsync((await AdminpanelApp.ValueAsync(await Client.GetAsync($"/api/app/main-price-list/{list}")), 0, 0),
                name: "System Default")).ToString());
        return (list, plan);
    }

    // The service with the code, once the event that makes it is handled.
    private async Task<JsonElement> CreatedAsync(int analysisId, object analysis)
    {
        // Publishes the create event, then polls by-code until a success status comes back. The
        // final response, successful or not, goes to ValueAsync.
        await EventQueue.PublishAsync(Events + "GlabCreateAnalysisEto", analysis);
        return await AdminpanelApp.ValueAsync(await EventuallyAsync(async () => await Client.GetAsync($"/api/app/service-service/by-code?code={analysisId}"),
            r => r.IsSuccessStatusCode));
    }

    [Fact]
    public async Task A_created_analysis_becomes_a_service_on_the_system_default_price_list_and_coverage_plan()
    {
        var (list, plan) = await SystemDefaultListAndPlanAsync();
        var analysisId = NewAnalysisId();
        var name = Pricing.Unique("Created");

        await EventQueue.PublishAsync(Events + "GlabCreateAnalysisEto", Analysis(analysisId, name));
        // Polls until the service made from the event can be read by its code, which is the
        // analysis id.
        var service = await EventuallyAsync(async () => await Client.GetAsync($"/api/app/service-service/by-code?code={analysisId}"),
            r => r.IsSuccessStatusCode);
        var priced = await AdminpanelApp.ValueAsync(await Client.GetAsync(
            $"/api/app/main-price-list-service?MainPriceListId={list}&ServiceId={Pricing.Id(await AdminpanelApp.ValueAsync(service))}"));

        // Exactly one row must join this list and service, and the price the handler set on it
        // must be 1.
        Assert.Equal(1m, Assert.Single(priced.GetProperty("items").EnumerateArray()).GetProperty("servicePrice").GetDecimal());
        // The plan's prices are keyed by service name. The unique name finds this service, and its
        // patient price must be 1.
        Assert.Equal(1m, (await Pricing.CoveragePlanPricesAsync(Guid.Parse(plan)))[name].Patient);
    }

    [Fact]
    public async Task Laboratory_analyses_and_profiles_created_in_GLAB_keep_their_ids_as_codes_and_are_found_by_a_later_update()
    {
        await SystemDefaultListAndPlanAsync();
        // Three fresh ids. The profile is created last, and CreatedAsync waits for each service,
        // so both children already exist when the profile's event is handled.
        var (external, laboratory, profile) = (NewAnalysisId(), NewAnalysisId(), NewAnalysisId());
        var renamed = Pricing.Unique("Renamed");

        await CreatedAsync(external, Analysis(external, Pricing.Unique("External")));
        var created = await CreatedAsync(laboratory, Analysis(laboratory, Pricing.Unique("Laboratory"), Pricing.Laboratory));
        var profiled = await CreatedAsync(profile, Analysis(profile, Pricing.Unique("Profile"), Pricing.Laboratory, external, laboratory));
        await EventQueue.PublishAsync(Events + "GlabUpdateAnalysisEto", Analysis(laboratory, renamed, Pricing.Laboratory));
        var updated = await EventuallyAsync(async () => await AdminpanelApp.ValueAsync(await Client.GetAsync($"/api/app/service-service/{Pricing.Id(created)}")),
            s => s.GetProperty("name").GetString() == renamed);

        // The code of the service is the GLAB analysis id, written as a string.
        Assert.Equal(laboratory.ToString(), created.GetProperty("code").GetString());
        // Both children were known services, so both are linked to the profile.
        Assert.Equal(2, profiled.GetProperty("childServices").GetArrayLength());
        Assert.Equal(renamed, updated.GetProperty("name").GetString());
    }

    [Fact]
    public async Task Profiles_created_and_updated_in_GLAB_keep_their_known_child_analyses_and_skip_unknown_ones()
    {
        await SystemDefaultListAndPlanAsync();
        var (first, second, profile, unknown) = (NewAnalysisId(), NewAnalysisId(), NewAnalysisId(), NewAnalysisId());
        var renamed = Pricing.Unique("Renamed");

        await CreatedAsync(first, Analysis(first, Pricing.Unique("First")));
        await CreatedAsync(second, Analysis(second, Pricing.Unique("Second")));
        // The unknown id never gets a service, so only the first child is linked at creation. The
        // update then adds second, making 2, and unknown is still skipped.
        var created = await CreatedAsync(profile, Analysis(profile, Pricing.Unique("Profile"), Pricing.External, first, unknown));
        await EventQueue.PublishAsync(Events + "GlabUpdateAnalysisEto", Analysis(profile, renamed, Pricing.External, first, second, unknown));
        var updated = await EventuallyAsync(async () => await AdminpanelApp.ValueAsync(await Client.GetAsync($"/api/app/service-service/{Pricing.Id(created)}")),
            s => s.GetProperty("name").GetString() == renamed);

        Assert.Equal(1, created.GetProperty("childServices").GetArrayLength());
        Assert.Equal(renamed, updated.GetProperty("name").GetString());
        Assert.Equal(2, updated.GetProperty("childServices").GetArrayLength());
    }

    [Fact]
    public async Task The_active_flag_of_a_created_or_updated_analysis_reaches_its_service()
    {
        await SystemDefaultListAndPlanAsync();
        var analysisId = NewAnalysisId();
        var renamed = Pricing.Unique("Inactive");

        var created = await CreatedAsync(analysisId, Analysis(analysisId, Pricing.Unique("Active")));
        // Written inline rather than through Analysis, because Analysis always sends isActive
        // true.
        await EventQueue.PublishAsync(Events + "GlabUpdateAnalysisEto", new
        {
            analysisId, analysisName = renamed, hisCode = "GH" + analysisId, analysisType = Pricing.External, childAnalyses = Array.Empty<int>(),
            isActive = false, isPrintable = true, isProfile = false, tenantName = "",
        });
        var updated = await EventuallyAsync(async () => await AdminpanelApp.ValueAsync(await Client.GetAsync($"/api/app/service-service/{Pricing.Id(created)}")),
            s => s.GetProperty("name").GetString() == renamed);

        Assert.True(created.GetProperty("isActive").GetBoolean());
        Assert.Equal(renamed, updated.GetProperty("name").GetString());
        Assert.False(updated.GetProperty("isActive").GetBoolean());
    }

    [Fact]
    public async Task An_updated_analysis_updates_its_service()
    {
        var analysisId = NewAnalysisId();
        // The service is made over HTTP, with the analysis id as its code, and no create event is
        // sent. The update event has to find the service by that code.
        var service = await Pricing.ServiceAsync("Analysis", code: analysisId.ToString());
        var renamed = Pricing.Unique("Renamed");

        await EventQueue.PublishAsync(Events + "GlabUpdateAnalysisEto", Analysis(analysisId, renamed));
        var updated = await EventuallyAsync(async () => await AdminpanelApp.ValueAsync(await Client.GetAsync($"/api/app/service-service/{Pricing.Id(service)}")),
            s => s.GetProperty("name").GetString() == renamed);

        Assert.Equal(renamed, updated.GetProperty("name").GetString());
        // hisCode and isPrintable come from the update event, since Analysis sends "GH" plus the
        // id and isPrintable true.
        Assert.Equal("GH" + analysisId, updated.GetProperty("hisCode").GetString());
        Assert.True(updated.GetProperty("isPrintable").GetBoolean());
    }

    [Fact]
    public async Task An_update_of_an_unknown_analysis_is_sent_on_as_a_created_analysis()
    {
        // The temporary queue is bound before the update is published, so a create message that
        // the handler sends after the bind is routed to it. await using closes the channel and the
        // connection when the test ends.
        await using var created = await EventQueue.BindAsync(Events + "GlabCreateAnalysisEto");
        var analysisId = NewAnalysisId();
        var name = Pricing.Unique("Unknown");

        await EventQueue.PublishAsync(Events + "GlabUpdateAnalysisEto", Analysis(analysisId, name));

        // NextAsync acknowledges and skips create messages from other tests until one carries this
        // analysis id.
        var eto = await created.NextAsync(e => e.GetProperty("analysisId").GetInt32() == analysisId);
        Assert.Equal(name, eto.GetProperty("analysisName").GetString());
        // The re-sent create keeps the update's name and its External type, the default of
        // Analysis.
        Assert.Equal(Pricing.External, eto.GetProperty("analysisType").GetInt32());
    }

    [Fact]
    public async Task Deleted_analyses_delete_their_services_and_take_them_off_the_price_lists()
    {
        // A third, fresh id goes into the delete list with no service behind it, so the handler
        // also gets an unknown id.
        var (firstId, secondId) = (NewAnalysisId(), NewAnalysisId());
        var first = await Pricing.ServiceAsync("Analysis", code: firstId.ToString());
        var second = await Pricing.ServiceAsync("Analysis", code: secondId.ToString());
        var list = await Pricing.PriceListAsync();
        // Only the first service gets a price, 10, on the new list.
        await Pricing.PriceAsync(list, first, 10);

        await EventQueue.PublishAsync(Events + "GlabDeletedAnalysisEto",
            new { analysisIdList = new[] { firstId, secondId, NewAnalysisId() }, tenantName = "" });
        // Polls until the first service returns 404. The second is then checked with one request.
        var status = await EventuallyAsync(async () => (await Client.GetAsync($"/api/app/service-service/{Pricing.Id(first)}")).StatusCode,
            s => s == HttpStatusCode.NotFound);
        var prices = await AdminpanelApp.ValueAsync(await Client.GetAsync($"/api/app/main-price-list-service?MainPriceListId={Pricing.Id(list)}"));

        Assert.Equal(HttpStatusCode.NotFound, status);
        Assert.Equal(HttpStatusCode.NotFound, (await Client.GetAsync($"/api/app/service-service/{Pricing.Id(second)}")).StatusCode);
        // The list held only the first service's row, so after the delete its totalCount is 0.
        Assert.Equal(0, prices.GetProperty("totalCount").GetInt64());
    }
}
