/*
 * Drives insurance providers through the HTTP API and through events published to the queue. Each
 * test checks what an operation does to the provider, to its login user and to the coverage plans
 * that hold a copy of it. Fixtures come from Pricing, which wraps the shared client. A provider's
 * login user is found by filtering the user list with the provider's code as the user name. The
 * event tests poll with EventuallyAsync until the change appears, and only then assert.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Xunit;

namespace gardenor.lims.adminpanel.Tests;

/// <summary>
/// Insurance providers over HTTP and from GLAB sync's insurance company events. A provider's code is
/// "I" and its GLAB number; it is also its login user's name.
/// </summary>
[Collection(AppCollection.Name)]
public class InsuranceProviderTests
{
    private const string Url = "/api/app/insurance-provider";
    /// <summary>
    /// This is the prefix of the event type names; each publish appends the event class name to it.
    /// </summary>
    private const string Events = "gardenor.lims.adminpanel.EventArgs.InsuranceProvider.";
    private readonly HttpClient Client;
    private readonly Pricing Pricing;

    public InsuranceProviderTests(AdminpanelApp app)
    {
        Client = app.Client;
        Pricing = new Pricing(app.Client);
    }

    /// <summary>
    /// Throws if the property is missing; the ! only silences the nullability warning.
    /// </summary>
    private static string Text(JsonElement value, string name) => value.GetProperty(name).GetString()!;

    /// <summary>
    /// Takes the first item, so it assumes the code matches exactly one user; with no match,
    /// indexing [0] throws.
    /// </summary>
    private async Task<JsonElement> UserAsync(JsonElement provider) =>
        (await OrganizationTests.UsersAsync(Client, new { userName = Text(provider, "code") })).GetProperty("items")[0];

    // A request body whose fields a test can change.
    private static Dictionary<string, object?> Editable(object body) =>
        JsonSerializer.SerializeToElement(body).Deserialize<Dictionary<string, object?>>()!;

    /// <summary>
    /// Unwraps the result of a GET to the provider URL with the given path or query appended.
    /// </summary>
    private async Task<JsonElement> GetAsync(string query) => await AdminpanelApp.ValueAsync(await Client.GetAsync(Url + query));

    /// <summary>
    /// Builds an event payload shaped as a GLAB company, whose code is the bare number without the
    /// "I" prefix. The limits 7 and 500 and the percentage 20 are the values the create and update
    /// tests read back.
    /// </summary>
    private static object GlabCompany(string code, string name) => new
    {
        tenantName = "", code, name, isActive = true, autoRenewal = true, portalLoginPassword = OrganizationTests.Password,
        contractStartDate = DateTime.Today, contractExpireDate = DateTime.Today.AddYears(1), maximumServicesNumber = 7,
        maximumRequestLimitPerPatient = 2, maximumCoverageLimitPerRequest = 500, maximumCoverageLimitPatientPerMonth = 900,
        visitMinimumPaidPercentage = 20,
    };

    [Fact]
    public async Task Created_it_has_a_login_user_in_the_insurance_provider_role_and_is_found_by_its_codes()
    {
        var provider = await Pricing.InsuranceProviderAsync();
        var code = Text(provider, "code");

        var user = await UserAsync(provider);
        var byCode = await GetAsync($"/insurance-provider-by-code?code={code}");
        // code[1..] drops the leading "I", so a code like I12345 is looked up by the GLAB code
        // 12345.
        var byGlabCode = await GetAsync($"/insurance-provider-by-glab-code?code={code[1..]}");

        Assert.StartsWith("I", code);
        Assert.Equal(Text(provider, "userId"), Text(user, "id"));
        // The login user's email is the code with the @local.local domain.
        Assert.Equal(code + "@local.local", Text(user, "email"));
        Assert.Contains(await OrganizationTests.OrganizationRoleIdAsync(Client, "insurance provider"),
            user.GetProperty("roleIds").EnumerateArray().Select(r => r.GetString()));
        Assert.Equal(Pricing.Id(provider), Pricing.Id(byCode));
        Assert.Equal(Pricing.Id(provider), Pricing.Id(byGlabCode));
    }

    [Fact]
    public async Task Update_renames_the_provider_its_login_user_and_its_coverage_plans_copies()
    {
        var provider = await Pricing.InsuranceProviderAsync();
        // The plan is tied to this provider, so the rename can be checked on the plan's copy of
        // the provider.
        var plan = await Pricing.CoveragePlanAsync((await Pricing.PriceListAsync(), 0, 0), providerId: Pricing.Id(provider));
        var renamed = Pricing.Unique("Renamed");

        await AdminpanelApp.ValueAsync(await Client.PutAsJsonAsync($"{Url}/{Pricing.Id(provider)}",
            Pricing.InsuranceProviderBody(renamed, Text(provider, "code"))));
        var planValue = await AdminpanelApp.ValueAsync(await Client.GetAsync($"/api/app/coverage-plan/{plan}"));

        Assert.Equal(renamed, Text(await GetAsync("/" + Pricing.Id(provider)), "name"));
        Assert.Equal(renamed, Text(await UserAsync(provider), "name"));
        // The plan holds its own code and name for the provider. A match here shows the rename
        // reached the plan while the code, sent unchanged, stayed the same.
        Assert.Equal((Text(provider, "code"), renamed), (Text(planValue.GetProperty("insuranceProvider"), "code"), Text(planValue.GetProperty("insuranceProvider"), "name")));
    }

    [Fact]
    public async Task Deactivation_and_activation_switch_the_provider_and_its_login_user()
    {
        var provider = await Pricing.InsuranceProviderAsync();

        var deactivated = await AdminpanelApp.ValueAsync(await Client.PostAsync($"{Url}/{Pricing.Id(provider)}/deactivate-insurance-provider", null));
        // Read between the two calls, so it sees the user while the provider is inactive.
        var userWhileInactive = await UserAsync(provider);
        var activated = await AdminpanelApp.ValueAsync(await Client.PostAsync($"{Url}/{Pricing.Id(provider)}/activate-insurance-provider", null));

        Assert.False(deactivated.GetProperty("isActive").GetBoolean());
        Assert.False(userWhileInactive.GetProperty("isActive").GetBoolean());
        Assert.True(activated.GetProperty("isActive").GetBoolean());
        Assert.True((await UserAsync(provider)).GetProperty("isActive").GetBoolean());
    }

    [Fact]
    public async Task Deleted_it_loses_its_login_user_and_its_coverage_plans_with_their_prices()
    {
        var provider = await Pricing.InsuranceProviderAsync();
        var list = await Pricing.PriceListAsync();
        await Pricing.PriceAsync(list, await Pricing.ServiceAsync(), 100);
        var plan = await Pricing.CoveragePlanAsync((list, 0, 50), providerId: Pricing.Id(provider));
        // Read before the delete, so the empty result afterwards shows the prices went with the
        // plan rather than never existing.
        var pricesBefore = await Pricing.CoveragePlanPricesAsync(plan);

        var delete = await Client.DeleteAsync($"{Url}/{Pricing.Id(provider)}");

        Assert.True(delete.IsSuccessStatusCode);
        Assert.Single(pricesBefore);
        Assert.Equal(HttpStatusCode.NotFound, (await Client.GetAsync($"{Url}/{Pricing.Id(provider)}")).StatusCode);
        // A total count of zero means no user with the code as its name is left.
        Assert.Equal(0, (await OrganizationTests.UsersAsync(Client, new { userName = Text(provider, "code") })).GetProperty("totalCount").GetInt64());
        Assert.Equal(HttpStatusCode.NotFound, (await Client.GetAsync($"/api/app/coverage-plan/{plan}")).StatusCode);
        Assert.Empty(await Pricing.CoveragePlanPricesAsync(plan));
    }

    [Fact]
    public async Task Lists_lookups_edit_form_and_log_hold_it()
    {
        // A unique prefix keeps providers from other tests out of the filtered counts.
        var prefix = Pricing.Unique("Listed");
        var first = await Pricing.InsuranceProviderAsync(prefix + "a");
        await Pricing.InsuranceProviderAsync(prefix + "b");

        // Sorted by name descending with one row per page, the only item is the "b" provider,
        // while the total still counts both.
        var page = await GetAsync($"?Name={prefix}&Sorting=name%20desc&MaxResultCount=1");
        // The term is upper-cased, so both matches show that the auto-complete search ignores
        // case.
        var names = await GetAsync($"/insurance-provider-names-for-auto-complete?term={prefix.ToUpperInvariant()}");
        var options = await GetAsync("/insurance-providers-select-two-list");
        var form = await GetAsync($"/{Pricing.Id(first)}/insurance-provider-for-update");
        var byUser = await GetAsync($"/{Text(first, "userId")}/by-user-id");
        var log = await GetAsync($"/insurance-provider-logs-list?InsuranceProviderId={Pricing.Id(first)}");

        Assert.Equal(2, page.GetProperty("totalCount").GetInt64());
        Assert.Equal(prefix + "b", Text(page.GetProperty("items")[0], "name"));
        Assert.Equal(2, names.GetProperty("totalCount").GetInt32());
        Assert.Contains(options.EnumerateArray(), o => Text(o, "id") == Pricing.Id(first));
        // "Region" is the region the Pricing provider is created with; a GLAB-created provider
        // gets "Cairo" instead.
        Assert.Equal((Text(first, "code"), "Region"), (Text(form, "code"), Text(form.GetProperty("address"), "regionName")));
        Assert.Equal(Pricing.Id(first), Pricing.Id(byUser));
        // Only the creation has happened, so the log holds exactly one entry.
        Assert.Equal("Create", Text(Assert.Single(log.GetProperty("items").EnumerateArray()), "logAction"));
    }

    [Fact]
    public async Task A_missing_name_a_contract_ending_before_it_starts_or_a_phone_number_off_the_pattern_is_refused()
    {
        var (name, code) = (Pricing.Unique("Refused"), Pricing.NewCode());

        // An empty name fails model validation with status 400. The two bodies below instead
        // return a result with isFailed set.
        var noName = await Client.PostAsJsonAsync(Url, Pricing.InsuranceProviderBody("", code));
        // A contractDays of -1 puts the contract's end before its start, and "12345" does not fit
        // the phone pattern.
        var refused = new[]
        {
            Pricing.InsuranceProviderBody(name, code, contractDays: -1), Pricing.InsuranceProviderBody(name, code, phoneNumber: "12345"),
        };

        Assert.Equal(HttpStatusCode.BadRequest, noName.StatusCode);
        foreach (var body in refused)
        {
            Assert.True((await AdminpanelApp.ReadAsync(await Client.PostAsJsonAsync(Url, body))).GetProperty("isFailed").GetBoolean());
        }

        // No user named "I" plus the code exists, so none of the refused creates left a login user
        // behind.
        Assert.Equal(0, (await OrganizationTests.UsersAsync(Client, new { userName = "I" + code })).GetProperty("totalCount").GetInt64());
    }

    [Fact]
    public async Task Made_without_a_phone_number_it_is_created_though_a_mobile_number_pattern_is_set()
    {
        // A mobile number pattern is set first, so this shows that a null phone number is still
        // accepted; null! only gets past the nullability check.
        await OrganizationTests.AllowMobileNumbersAsync(Client);

        var created = await AdminpanelApp.ReadAsync(await Client.PostAsJsonAsync(Url, Pricing.InsuranceProviderBody(Pricing.Unique("NoPhone"), phoneNumber: null!)));

        Assert.True(created.GetProperty("isSuccess").GetBoolean(), created.ToString());
    }

    [Fact]
    public async Task A_numeric_login_name_that_another_provider_has_is_refused()
    {
        await OrganizationTests.AllowMobileNumbersAsync(Client);
        // The range gives an all-digit name: 10,000,000 is the lower bound, and the exclusive
        // upper bound int.MaxValue keeps it within ten digits.
        var userName = Random.Shared.Next(10_000_000, int.MaxValue).ToString();
        var (first, second) = (Editable(Pricing.InsuranceProviderBody(Pricing.Unique("First"))), Editable(Pricing.InsuranceProviderBody(Pricing.Unique("Second"))));
        // Both bodies get the same login name, so the second create collides with the first.
        first["portalLoginUserName"] = second["portalLoginUserName"] = userName;

        var firstProvider = await AdminpanelApp.ValueAsync(await Client.PostAsJsonAsync(Url, first));
        var refused = await AdminpanelApp.ReadAsync(await Client.PostAsJsonAsync(Url, second));

        Assert.True(refused.GetProperty("isFailed").GetBoolean());
        // The user with that name still belongs to the first provider, so the refused create did
        // not replace it.
        Assert.Equal(Text(firstProvider, "userId"), Text((await OrganizationTests.UsersAsync(Client, new { userName })).GetProperty("items")[0], "id"));
    }

    [Fact]
    public async Task A_new_portal_password_is_set_though_the_login_user_s_password_was_changed_since()
    {
        var provider = await Pricing.InsuranceProviderAsync();
        var (code, userId) = (Text(provider, "code"), Text(provider, "userId"));
        (await Client.PutAsJsonAsync($"/api/app/identity-user/{userId}", new { userName = code, email = code + "@local.local", phoneNumber = "01211111111", password = "Other1q2w3E*" })).EnsureSuccessStatusCode();
        // The hash is read after the direct password change, so a different hash after the update
        // shows the portal password was applied anyway.
        var hash = await GlabUserTests.PasswordHashAsync(userId);
        var body = Editable(Pricing.InsuranceProviderBody(Text(provider, "name"), code));
        // Only the password differs from the provider's current data in this body.
        body["portalLoginPassword"] = "New1q2w3E*";

        var updated = await AdminpanelApp.ReadAsync(await Client.PutAsJsonAsync($"{Url}/{Pricing.Id(provider)}", body));

        Assert.True(updated.GetProperty("isSuccess").GetBoolean(), updated.ToString());
        Assert.NotEqual(hash, await GlabUserTests.PasswordHashAsync(userId));
    }

    [Fact]
    public async Task A_company_created_in_GLAB_becomes_a_provider_in_the_default_region_and_category()
    {
        await OrganizationTests.AllowMobileNumbersAsync(Client);
        // This is the bare GLAB number; the provider created from it should have it with "I" in
        // front.
        var code = Pricing.NewCode();

        await EventQueue.PublishAsync(Events + "InsuranceProviderCreatedEto", GlabCompany(code, Pricing.Unique("Glab")));
        // Polls the GLAB-code lookup until it succeeds, because the provider exists only once the
        // event has been handled.
        var found = await GlabAnalysisTests.EventuallyAsync(async () => await AdminpanelApp.ReadAsync(
            await Client.GetAsync($"{Url}/insurance-provider-by-glab-code?code={code}")), r => r.GetProperty("isSuccess").GetBoolean());

        var value = found.GetProperty("value");
        // The code gets the "I" prefix, and the payload's visitMinimumPaidPercentage of 20 is
        // stored as sent.
        Assert.Equal(("I" + code, 2, 20m), (Text(value, "code"), value.GetProperty("paymentType").GetInt32(),
            value.GetProperty("visitMinimumPaidPercentage").GetDecimal()));
        // The payload carries no region or category, so the provider gets "Cairo" and the system
        // default category.
        Assert.Equal("Cairo", Text(value.GetProperty("address"), "regionName"));
        Assert.Equal("System Default Category", Text(value.GetProperty("providerCategory"), "name"));
    }

    [Fact]
    public async Task A_company_updated_in_GLAB_updates_its_provider()
    {
        var provider = await Pricing.InsuranceProviderAsync();
        var renamed = Pricing.Unique("Renamed");

        // The "I" is stripped, so the event carries the bare GLAB number that identifies the
        // existing provider.
        await EventQueue.PublishAsync(Events + "InsuranceProviderUpdatedDistributedEto", GlabCompany(Text(provider, "code")[1..], renamed));
        var updated = await GlabAnalysisTests.EventuallyAsync(() => GetAsync("/" + Pricing.Id(provider)), p => Text(p, "name") == renamed);

        Assert.Equal(renamed, Text(updated, "name"));
        Assert.Equal((7, 500m), (updated.GetProperty("maximumServicesNumber").GetInt32(), updated.GetProperty("maximumCoverageLimitPerRequest").GetDecimal()));
        Assert.Equal(Text(provider, "code"), Text(updated, "code"));
        // The address, category, phone number and payment type are left as the Pricing provider
        // had them. They do not take the Cairo and default-category values that a GLAB-created
        // provider gets.
        Assert.Equal(("Region", "Category", "01211111111", 1), (Text(updated.GetProperty("address"), "regionName"),
            Text(updated.GetProperty("providerCategory"), "name"), Text(updated, "phoneNumber"), updated.GetProperty("paymentType").GetInt32()));
    }
}
