/*
 * Drives the branch API end to end through the shared application client. Each test creates its
 * own branch with a unique name, acts on it over HTTP, and checks the JSON answers, database rows
 * or messages caught on event queues. The private helpers append a path to the branch base URL and
 * unwrap the answer into a JsonElement through AdminpanelApp.ValueAsync. Each queue is bound
 * before the action it observes and is disposed when its test ends. Coverage plans, unique names
 * and ids all come from the Pricing helper.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Xunit;

namespace gardenor.lims.adminpanel.Tests;

/// <summary>
/// Branches over HTTP: kept in GLAB through the GLAB branch stand-ins and announced to the branch
/// authority module, with the coverage plans they offer, their HIS locations, testing units and users.
/// </summary>
[Collection(AppCollection.Name)]
public class BranchTests
{
    /// <summary>
    /// Base path for the branch API; every helper appends its path or query string to it.
    /// </summary>
    public const string Url = "/api/app/branch";
    /// <summary>
    /// Namespace prefix of the authority module's message types; a type name is appended to it to
    /// bind a queue or publish a message.
    /// </summary>
    private const string Authority = "AbpExt.BranchAuthority.Abstractions.";
    /// <summary>
    /// Full name of the branch message type; tests bind to it with a .Created or .Updated suffix.
    /// </summary>
    private const string BranchEto = "gardenor.lims.adminpanel.Branch.BranchEto";
    private readonly HttpClient Client;
    private readonly Pricing Pricing;

    public BranchTests(AdminpanelApp app)
    {
        Client = app.Client;
        Pricing = new Pricing(app.Client);
    }

    /// <summary>
    /// Builds a create or update body with fixed address and place fields and a new random regionId
    /// on each call; only the name, the link-to-all-plans flag and the working times vary. A null
    /// workingTimes is sent as null.
    /// </summary>
    public static object Body(string name, bool linkToAllPricePlans = false, object[]? workingTimes = null) => new
    {
        name, address = "Address", latitude = 30.5, longitude = 31.25, activeStatus = true, linkToAllPricePlans, regionId = Guid.NewGuid(),
        regionName = "Region", cityName = "City", stateName = "State", countryName = "Country", workingTimes,
    };

    /// <summary>
    /// Creates a branch through the given client and returns its id as a string, using a unique
    /// "Branch" name when none is passed.
    /// </summary>
    public static async Task<string> CreateAsync(HttpClient client, string? name = null, bool linkToAllPricePlans = false) =>
        Pricing.Id(await AdminpanelApp.ValueAsync(await client.PostAsJsonAsync(Url, Body(name ?? Pricing.Unique("Branch"), linkToAllPricePlans))));

    /// <summary>
    /// The path carries either the id or the query, so it must start with "/" or "?".
    /// </summary>
    private async Task<JsonElement> GetAsync(string path) => await AdminpanelApp.ValueAsync(await Client.GetAsync(Url + path));

    /// <summary>
    /// Sends any verb under the base path and attaches a JSON body only when one is given, so the
    /// DELETE and sync calls go out without content.
    /// </summary>
    private async Task<JsonElement> SendAsync(HttpMethod method, string path, object? body = null) =>
        await AdminpanelApp.ValueAsync(await Client.SendAsync(new HttpRequestMessage(method, Url + path) { Content = body == null ? null : JsonContent.Create(body) }));

    /// <summary>
    /// Branch messages wrap the branch in an "entity" object, so the id is read from inside it and
    /// not from the top level.
    /// </summary>
    private static bool IsBranch(JsonElement e, string id) => e.GetProperty("entity").GetProperty("id").GetString() == id;

    // A coverage plan that the branch offers.
    private async Task<Guid> OfferedPlanAsync(string branchId)
    {
        // The plan sits on a fresh price list with discount and coverage both 0, because its
        // pricing plays no part in the branch tests.
        var plan = await Pricing.CoveragePlanAsync((await Pricing.PriceListAsync(), 0, 0));
        // The branch is given this single plan to offer, so the plan holds a copy of the branch
        // for later checks.
        await SendAsync(HttpMethod.Put, "/branch-coverage-plans", new { branchId, coveragePlanIds = new[] { plan } });
        return plan;
    }

    // The branch's copy in the coverage plan that allows it.
    private async Task<JsonElement> CopyInPlanAsync(Guid plan, string branchId) =>
        (await AdminpanelApp.ValueAsync(await Client.GetAsync($"/api/app/coverage-plan/coverage-plan-branches?coveragePlanId={plan}")))
        .EnumerateArray().Single(b => b.GetProperty("branchId").GetString() == branchId);

    [Fact]
    public async Task A_created_branch_gets_a_code_is_announced_and_is_read_back_listed_and_looked_up()
    {
        // Both queues are bound before the POST so that the messages from this create land in
        // them.
        await using var announced = await EventQueue.BindAsync(Authority + "AuthorityBranchCreatedEto");
        await using var created = await EventQueue.BindAsync(BranchEto + ".Created");
        var name = Pricing.Unique("Branch");

        // One working time, day 1 from 08:00 to 17:30, lets the read-back check that the end time
        // is kept.
        var id = Pricing.Id(await AdminpanelApp.ValueAsync(await Client.PostAsJsonAsync(Url,
            Body(name, workingTimes: new object[] { new { day = 1, start = "08:00", end = "17:30" } }))));
        var read = await GetAsync($"/{id}");
        var page = await GetAsync($"?Name={name}&ActiveStatus=true");
        // The term is upper-cased, so a total of 1 shows that the lookup ignores case; the unique
        // name allows no other match.
        var byTerm = await GetAsync($"/branch-names-for-auto-complete?term={name.ToUpperInvariant()}");
        var all = await GetAsync("/branches-select-two-list");

        // The server assigns the code: "BT" followed by digits.
        Assert.Matches("^BT[0-9]+$", read.GetProperty("branchCode").GetString());
        Assert.Equal("17:30", read.GetProperty("workingTimes")[0].GetProperty("end").GetString());
        // The name and active filters together must return only this branch.
        Assert.Equal(id, Pricing.Id(Assert.Single(page.GetProperty("items").EnumerateArray())));
        Assert.Equal(1, byTerm.GetProperty("totalCount").GetInt32());
        Assert.Contains(all.EnumerateArray(), b => Pricing.Id(b) == id);
        // Other tests publish to the same queues, so the predicate picks the message for this
        // branch.
        Assert.Equal(name, (await announced.NextAsync(e => Pricing.Id(e) == id)).GetProperty("name").GetString());
        await created.NextAsync(e => IsBranch(e, id));
    }

    [Fact]
    public async Task An_update_changes_the_branch_is_announced_and_renames_it_in_the_coverage_plans_that_allow_it()
    {
        await using var announced = await EventQueue.BindAsync(Authority + "AuthorityBranchUpdatedEto");
        var id = await CreateAsync(Client);
        // The branch must offer a plan first, so that the rename has a copy in that plan to reach.
        var plan = await OfferedPlanAsync(id);
        var name = Pricing.Unique("Renamed");

        var updated = await SendAsync(HttpMethod.Put, $"/{id}", Body(name));

        Assert.Equal(name, updated.GetProperty("name").GetString());
        // Body sends workingTimes as null, and the update answers with an empty list.
        Assert.Empty(updated.GetProperty("workingTimes").EnumerateArray());
        // The plan keeps its own branchName, which the update must rewrite.
        Assert.Equal(name, (await CopyInPlanAsync(plan, id)).GetProperty("branchName").GetString());
        Assert.Equal(name, (await announced.NextAsync(e => Pricing.Id(e) == id)).GetProperty("name").GetString());
    }

    [Fact]
    public async Task Deactivating_and_activating_a_branch_reach_the_coverage_plans_that_allow_it()
    {
        var id = await CreateAsync(Client);
        var plan = await OfferedPlanAsync(id);

        (await Client.PostAsync($"{Url}/{id}/deactivate-branch", null)).EnsureSuccessStatusCode();
        // These values are captured here but asserted only after reactivation, so the branch is
        // active again before any check can fail.
        var deactivated = (await GetAsync($"/{id}")).GetProperty("activeStatus").GetBoolean();
        // The plan's copy of the branch has its own active flag, which the deactivation must
        // clear.
        var inPlan = (await CopyInPlanAsync(plan, id)).GetProperty("branchActive").GetBoolean();
        (await Client.PostAsync($"{Url}/{id}/activate-branch", null)).EnsureSuccessStatusCode();

        Assert.False(deactivated);
        Assert.False(inPlan);
        Assert.True((await GetAsync($"/{id}")).GetProperty("activeStatus").GetBoolean());
        Assert.True((await CopyInPlanAsync(plan, id)).GetProperty("branchActive").GetBoolean());
    }

    [Fact]
    public async Task A_branch_offers_the_coverage_plans_it_is_given_with_their_insurance_providers()
    {
        var id = await CreateAsync(Client);
        var plan = await OfferedPlanAsync(id);
        // The provider is read from the plan itself, so the by-provider and provider lists can be
        // checked against it.
        var providerId = (await AdminpanelApp.ValueAsync(await Client.GetAsync($"/api/app/coverage-plan/{plan}")))
            .GetProperty("insuranceProvider").GetProperty("id").GetString();

        var offered = await GetAsync($"/branch-coverage-plans?branchId={id}");
        var byProvider = await GetAsync($"/branch-coverage-plans-select-two-list-by-provider-id?branchId={id}&providerId={providerId}");
        var providers = await GetAsync($"/branch-insurance-providers-select-two-list?branchId={id}");
        // isLinked must mark the given plan as one the branch already offers.
        var selection = await GetAsync($"/branch-coverage-plan-selection-list?BranchId={id}&CoveragePlanIds={plan}");

        Assert.Equal(plan, Assert.Single(offered.EnumerateArray()).GetProperty("coveragePlanId").GetGuid());
        // Pricing.Id gives a string, so the plan Guid is converted to a string for the comparison.
        Assert.Equal(plan.ToString(), Pricing.Id(Assert.Single(byProvider.EnumerateArray())));
        Assert.Equal(providerId, Pricing.Id(Assert.Single(providers.EnumerateArray())));
        Assert.True(Assert.Single(selection.GetProperty("items").EnumerateArray()).GetProperty("isLinked").GetBoolean());
        // The plan's copy of a newly offered branch starts active.
        Assert.True((await CopyInPlanAsync(plan, id)).GetProperty("branchActive").GetBoolean());
    }

    [Fact]
    public async Task HIS_locations_are_added_changed_read_listed_sent_with_the_changed_branch_and_removed()
    {
        // Bound first, because each HIS location change is sent along with the updated branch.
        await using var updated = await EventQueue.BindAsync(BranchEto + ".Updated");
        var id = await CreateAsync(Client);

        // The POST answers with the whole branch; because the branch is fresh, its first HIS
        // location is the one just added.
        var added = await SendAsync(HttpMethod.Post, "/branch-hISLocation", new { branchId = id, hisLocationName = "Ward A", priority = 2 });
        // Location ids are 64-bit numbers, unlike the Guid branch id.
        var location = added.GetProperty("hisLocations")[0].GetProperty("id").GetInt64();
        // The location id goes in the path and the branch id goes in the body.
        await SendAsync(HttpMethod.Put, $"/{location}/branch-hISLocation", new { branchId = id, hisLocationName = "Ward B", priority = 1 });
        var read = await GetAsync($"/branch-hISLocation?branchId={id}&HISLocationId={location}");
        // The filter "Ward" matches part of "Ward B"; a count of 1 shows that only this branch's
        // location is listed.
        var page = await GetAsync($"/branch-hISLocations-list?BranchId={id}&HISLocationName=Ward");
        // The DELETE also answers with the branch, which now has no HIS locations.
        var removed = await SendAsync(HttpMethod.Delete, $"/branch-hISLocation?branchId={id}&HISLocationId={location}");

        Assert.Equal(("Ward B", 1), (read.GetProperty("hisLocationName").GetString(), read.GetProperty("priority").GetInt32()));
        Assert.Equal(1, page.GetProperty("totalCount").GetInt32());
        Assert.Empty(removed.GetProperty("hisLocations").EnumerateArray());
        // The raw-text filter picks a message sent after the change, because the message for the
        // add still says "Ward A".
        var sent = (await updated.NextAsync(e => IsBranch(e, id) && e.GetRawText().Contains("Ward B"))).GetProperty("entity").GetProperty("branchHISLocations")[0];
        Assert.Equal((location, "Ward B"), (sent.GetProperty("branchHISLocationId").GetInt64(), sent.GetProperty("hisLocationName").GetString()));
    }

    [Fact]
    public async Task Testing_units_are_added_with_their_users_changed_read_listed_and_removed()
    {
        var id = await CreateAsync(Client);
        var (first, second) = (Guid.NewGuid(), Guid.NewGuid());

        // The unit and its users are created in one POST, and each user gets the new unit's id.
        var added = await SendAsync(HttpMethod.Post, "/branch-testing-unit", new { branchId = id, name = "Chemistry", users = new[] { new { userId = first, userName = "ann" } } });
        var unit = added.GetProperty("testingUnits")[0].GetProperty("id").GetInt64();
        // The update replaces the user list, so afterwards only the second user remains.
        await SendAsync(HttpMethod.Put, $"/{unit}/branch-testing-unit", new { branchId = id, name = "Haematology", users = new[] { new { userId = second, userName = "bob" } } });
        var read = await GetAsync($"/branch-testing-unit?branchId={id}&testingUnitId={unit}");
        // "Haem" matches only the new name, so the count shows that the rename reached the list.
        var page = await GetAsync($"/branch-testing-unit-list?BranchId={id}&Name=Haem");
        var removed = await SendAsync(HttpMethod.Delete, $"/branch-testing-unit?branchId={id}&testingUnitId={unit}");

        // The server assigns the unit's id to a user added together with the unit.
        Assert.Equal(unit, added.GetProperty("testingUnits")[0].GetProperty("users")[0].GetProperty("testingUnitId").GetInt64());
        Assert.Equal("Haematology", read.GetProperty("name").GetString());
        var user = Assert.Single(read.GetProperty("users").EnumerateArray());
        Assert.Equal((unit, second), (user.GetProperty("testingUnitId").GetInt64(), user.GetProperty("userId").GetGuid()));
        Assert.Equal(1, page.GetProperty("totalCount").GetInt32());
        Assert.Empty(removed.GetProperty("testingUnits").EnumerateArray());
    }

    [Fact]
    public async Task A_BranchAuthorityEto_from_RabbitMQ_makes_the_staff_user_a_user_of_its_branches()
    {
        // The staff user's UserId and UserName are compared with the branch's users below.
        var staff = await GlabUserTests.CreateAsync(Client);
        var id = await CreateAsync(Client);

        // The publish is passed to EventuallyAsync, and the branch's users are read until the list
        // is no longer empty; the message names the staff user and only this branch.
        var users = await GlabUserTests.EventuallyAsync(() => GetAsync($"/branch-users?branchId={id}"), v => v.GetArrayLength() > 0,
            () => EventQueue.PublishAsync(Authority + "BranchAuthorityEto", new { userId = staff.UserId, branchIds = new[] { id } }));
        // A POST with no body; the answer is a bare JSON boolean.
        var isDefault = await AdminpanelApp.ValueAsync(await Client.PostAsync($"{Url}/is-default-branch?branchId={id}", null));

        var user = Assert.Single(users.EnumerateArray());
        Assert.Equal((staff.UserId, staff.UserName), (user.GetProperty("userId").GetString(), user.GetProperty("userName").GetString()));
        Assert.False(isDefault.GetBoolean());
    }

    /// <summary>
    /// Runs the sync; the answer holds syncedCount and failedCount.
    /// </summary>
    private async Task<JsonElement> SyncAsync() => await SendAsync(HttpMethod.Post, "/sync-missing-branches-to-glab");

    [Fact]
    public async Task The_GLAB_sync_sends_GLAB_the_branches_it_lacks()
    {
        // Once every branch has its mapping, a copy of a new branch, made in the database, is a
        // branch that GLAB (the stand-in) lacks; a branch deleted here keeps its mapping, so the
        // counts alone would match.
        var id = await CreateAsync(Client);
        // This first run settles any earlier backlog, so the next run counts only what the steps
        // below do.
        await SyncAsync();
        // A temp table lets the row be copied with only its Id changed, keeping every other column
        // as it was.
        await TestDatabase.ExecuteAsync("CREATE TEMP TABLE copied AS SELECT * FROM \"Branches\" WHERE \"Id\" = @id; UPDATE copied SET \"Id\" = @copy; " +
            "INSERT INTO \"Branches\" SELECT * FROM copied", ("id", Guid.Parse(id)), ("copy", Guid.NewGuid()));
        // A second branch is created through the API and then removed straight from the table.
        await TestDatabase.ExecuteAsync("DELETE FROM \"Branches\" WHERE \"Id\" = @id", ("id", Guid.Parse(await CreateAsync(Client))));

        var synced = await SyncAsync();
        var again = await SyncAsync();

        // The check is "at least 1" because the copied row is one branch to send and others may be
        // counted with it.
        Assert.True(synced.GetProperty("syncedCount").GetInt32() >= 1);
        Assert.Equal(0, synced.GetProperty("failedCount").GetInt32());
        // A second run finds nothing left to send.
        Assert.Equal(0, again.GetProperty("syncedCount").GetInt32());
    }

    [Fact]
    public async Task Missing_fields_unknown_branches_units_and_plans_and_plans_for_a_branch_linked_to_all_are_refused()
    {
        // An explicit plan list is refused for a branch that is linked to all price plans.
        var all = await CreateAsync(Client, linkToAllPricePlans: true);
        var id = await CreateAsync(Client);
        var unknownPlan = Guid.NewGuid();

        // Only an empty name and an empty address are sent; the answer lists 8 validation errors.
        var empty = await Client.PostAsJsonAsync(Url, new { name = "", address = "" });
        var unnamedUnit = await Client.PostAsJsonAsync($"{Url}/branch-testing-unit", new { branchId = id, name = "" });
        var unknownBranch = await Client.GetAsync($"{Url}/{Guid.NewGuid()}");
        // No unit has this id, and the server answers Forbidden for it, not NotFound.
        var unknownUnit = await Client.GetAsync($"{Url}/branch-testing-unit?branchId={id}&testingUnitId=999999999");
        // ReadAsync is used here, unlike ValueAsync, on answers that carry a failed result.
        var toAll = await AdminpanelApp.ReadAsync(await Client.PutAsJsonAsync($"{Url}/branch-coverage-plans", new { branchId = all, coveragePlanIds = Array.Empty<Guid>() }));
        var unknown = await AdminpanelApp.ReadAsync(await Client.PutAsJsonAsync($"{Url}/branch-coverage-plans", new { branchId = id, coveragePlanIds = new[] { unknownPlan } }));

        Assert.Equal(HttpStatusCode.BadRequest, empty.StatusCode);
        Assert.Equal(8, (await AdminpanelApp.ReadAsync(empty)).GetProperty("error").GetProperty("validationErrors").GetArrayLength());
        Assert.Equal(HttpStatusCode.BadRequest, unnamedUnit.StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, unknownBranch.StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, unknownUnit.StatusCode);
        Assert.True(toAll.GetProperty("isFailed").GetBoolean());
        // The error message names the unknown plan's id.
        Assert.Contains(unknownPlan.ToString(), unknown.GetProperty("errors")[0].GetProperty("message").GetString());
    }
}
