/*
 * Tests the organization endpoints over HTTP and offers static helpers that other test classes
 * call too; Pricing uses AllowMobileNumbersAsync and Password. Creating an organization with
 * portal access also creates a login user. The tests therefore check both the organization and the
 * identity user list, and a user-updated event on a queue. Each organization gets a fresh Guid
 * suffix from which its name, email, login name and phone number are derived. Passing the same
 * suffix to Body rebuilds a matching request, which the update tests use to change one field and
 * keep the rest.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Xunit;

namespace gardenor.lims.adminpanel.Tests;

[Collection(AppCollection.Name)]
public class OrganizationTests
{
    public const string Url = "/api/app/organization";

    /// <summary>
    /// Used as the login user's password here and as the insurance provider portal password in
    /// Pricing.
    /// </summary>
    public const string Password = "1q2w3E*";

    private readonly HttpClient Client;

    public OrganizationTests(AdminpanelApp app)
    {
        Client = app.Client;
    }

    /// <summary>
    /// Email, PhoneNumber and LoginUserName are recomputed from Suffix rather than read from the
    /// response; UserId is null when no login user was made.
    /// </summary>
    public record Organization(string Id, string Suffix, string Name, string Email, string PhoneNumber, string LoginUserName, string? UserId);

    /// <summary>
    /// Each optional argument replaces one derived field and the rest follow from the suffix;
    /// regionId defaults to a fresh Guid, and type is always 1.
    /// </summary>
    public static object Body(string suffix, bool accessPortal, string? name = null, string? email = null, string? phoneNumber = null,
        string? loginUserName = null, Guid? regionId = null, Guid? userId = null) => new
    {
        name = name ?? "Org" + suffix,
        email = email ?? $"org{suffix}@example.com",
        phoneNumber = phoneNumber ?? PhoneNumber(suffix),
        type = 1,
        accessPortal,
        loginUserName = loginUserName ?? "login" + suffix,
        password = Password,
        addressLine = "1 Main Street",
        regionId = regionId ?? Guid.NewGuid(),
        regionName = "Region",
        cityName = "City",
        stateName = "State",
        countryName = "Country",
        userId,
    };

    // 07 and eight digits, as AllowMobileNumbersAsync allows.
    private static string PhoneNumber(string suffix) => "07" + Math.Abs(suffix.GetHashCode() % 100000000).ToString("D8");

    // The mobile number pattern is a setting that SettingsTests changes too. It also allows 01 and nine
    // digits, the number that GLAB sync gives insurance providers.
    public static async Task AllowMobileNumbersAsync(HttpClient client)
    {
        // The setting is sent as form fields, not JSON; the pattern takes 0 then 7 and eight
        // digits, or 1 and nine digits, e.g. "0712345678" or "01211111111".
        var form = new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["resetImage"] = "false", ["rolesCommaSeparated"] = "admin", ["mobileNumberRegex"] = "^0(7[0-9]{8}|1[0-9]{9})$",
        });
        // Asserting 204 here makes a failed setting write stop the test at once, instead of
        // surfacing later as a refused phone number.
        Assert.Equal(HttpStatusCode.NoContent, (await client.PutAsync("/api/app/adminpanel-settings/admin-panel-settings", form)).StatusCode);
    }

    /// <summary>
    /// Makes an organization and returns what is needed to find it and its login user; only
    /// accessPortal, name and regionId can be chosen.
    /// </summary>
    public static async Task<Organization> CreateAsync(HttpClient client, bool accessPortal = true, string? name = null, Guid? regionId = null)
    {
        // Written on every call, because the generated phone number must match the pattern at the
        // moment of the create.
        await AllowMobileNumbersAsync(client);
        var suffix = Guid.NewGuid().ToString("N");
        var value = await AdminpanelApp.ValueAsync(await client.PostAsJsonAsync(Url, Body(suffix, accessPortal, name, regionId: regionId)));
        return new Organization(value.GetProperty("id").GetString()!, suffix, value.GetProperty("name").GetString()!,
            $"org{suffix}@example.com", PhoneNumber(suffix), "login" + suffix, value.GetProperty("userId").GetString());
    }

    // Login users as the user list returns them.
    public static async Task<JsonElement> UsersAsync(HttpClient client, object filter) =>
        await AdminpanelApp.ReadAsync(await client.PostAsJsonAsync("/api/app/gardenor-identity-user/gardenor-get-list", filter));

    /// <summary>
    /// Returns the id of the role whose name matches exactly; Single throws if none or more than
    /// one of the filtered roles has that exact name.
    /// </summary>
    public static async Task<string> OrganizationRoleIdAsync(HttpClient client, string roleName = "organization")
    {
        // The role name is escaped for the query string, and up to 1000 roles are asked for so the
        // wanted one is on the page.
        var roles = await AdminpanelApp.ReadAsync(await client.GetAsync($"/api/app/identity-role?Filter={Uri.EscapeDataString(roleName)}&MaxResultCount=1000"));
        return roles.GetProperty("items").EnumerateArray().Single(r => r.GetProperty("name").GetString() == roleName)
            .GetProperty("id").GetString()!;
    }

    [Fact]
    public async Task Created_with_portal_access_it_has_a_login_user_in_the_organization_role()
    {
        var organization = await CreateAsync(Client);

        var users = await UsersAsync(Client, new { userName = organization.LoginUserName });

        var user = Assert.Single(users.GetProperty("items").EnumerateArray());
        // Checked first so a missing login user fails here with a clear message rather than in the
        // id comparison.
        Assert.NotNull(organization.UserId);
        Assert.Equal(organization.UserId, user.GetProperty("id").GetString());
        Assert.Equal(organization.Email, user.GetProperty("email").GetString());
        // The role ids are compared as strings, taken from the user's roleIds array.
        Assert.Contains(await OrganizationRoleIdAsync(Client), user.GetProperty("roleIds").EnumerateArray().Select(r => r.GetString()));
    }

    [Fact]
    public async Task Update_changes_the_organization_and_its_login_user()
    {
        var organization = await CreateAsync(Client);
        var email = $"new{organization.Suffix}@example.com";

        // The same suffix rebuilds the body, so the login name and phone number stay as they were
        // and only the name and email change.
        await AdminpanelApp.ValueAsync(await Client.PutAsJsonAsync($"{Url}/{organization.Id}",
            Body(organization.Suffix, true, name: "Renamed" + organization.Suffix, email: email)));

        var value = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/{organization.Id}"));
        // Index 0 is taken without Single; the login name is unique because of the suffix.
        var user = (await UsersAsync(Client, new { userName = organization.LoginUserName })).GetProperty("items")[0];
        Assert.Equal("Renamed" + organization.Suffix, value.GetProperty("name").GetString());
        Assert.Equal(email, value.GetProperty("email").GetString());
        // The user id must not change, meaning the update edits the existing login user rather
        // than making a new one.
        Assert.Equal(organization.UserId, value.GetProperty("userId").GetString());
        Assert.Equal(email, user.GetProperty("email").GetString());
    }

    [Fact]
    public async Task Update_sends_one_login_user_event_with_the_new_email_and_phone()
    {
        var organization = await CreateAsync(Client);
        // Bound before the PUT so the event cannot be sent before anyone listens; await using
        // releases the binding when the test ends.
        await using var updated = await EventQueue.BindAsync("gardenor.lims.EtoEventArgs.GardenorUserEto.Updated");
        // "0712345678" is 07 and eight digits, so it passes the pattern set in CreateAsync.
        var (email, phoneNumber) = ($"new{organization.Suffix}@example.com", "0712345678");
        // Only events for this organization's user count, since other tests in the collection can
        // send user updates to the same queue.
        bool IsUser(JsonElement e) => e.GetProperty("entity").GetProperty("id").GetString() == organization.UserId;

        await AdminpanelApp.ValueAsync(await Client.PutAsJsonAsync($"{Url}/{organization.Id}", Body(organization.Suffix, true, email: email, phoneNumber: phoneNumber)));

        var sent = (await updated.NextAsync(IsUser)).GetProperty("entity");
        Assert.Equal((email, phoneNumber), (sent.GetProperty("email").GetString(), sent.GetProperty("phoneNumber").GetString()));
        // A second matching event must not arrive before the timeout, so exactly one update event
        // was sent.
        await Assert.ThrowsAsync<TimeoutException>(() => updated.NextAsync(IsUser));
    }

    [Fact]
    public async Task Lists_filter_sort_and_page_and_the_select_list_and_edit_form_hold_it()
    {
        var prefix = "List" + Guid.NewGuid().ToString("N");
        var s = Guid.NewGuid().ToString("N");
        // The places are built as a chain (country, state, city, region), each carrying its
        // parents' ids and names, so the region lies in a country used by nothing else.
        var countryId = await CreatePlaceAsync("country", new { countryName = "Country" + s });
        var stateId = await CreatePlaceAsync("state", new { stateName = "State" + s, countryId, countryName = "Country" + s });
        var cityId = await CreatePlaceAsync("city", new { cityName = "City" + s, stateId, stateName = "State" + s, countryId, countryName = "Country" + s });
        var regionId = await CreatePlaceAsync("region", new
        {
            regionName = "Region" + s, cityId, cityName = "City" + s, stateId, stateName = "State" + s, countryId, countryName = "Country" + s,
        });
        // Only a is placed in that region; b gets a random region id, and c has no portal access
        // and so no login user.
        var a = await CreateAsync(Client, name: prefix + "a", regionId: Guid.Parse(regionId));
        await CreateAsync(Client, name: prefix + "b");
        var c = await CreateAsync(Client, accessPortal: false, name: prefix + "c");

        // Name descending gives c, b, a; skipping one and taking one leaves b, with all three
        // counted in totalCount.
        var page = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}?Name={prefix}&Sorting=name%20desc&SkipCount=1&MaxResultCount=1"));
        var withoutPortal = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}?Name={prefix}&AccessPortal=false"));
        var byLogin = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}?LoginId={a.LoginUserName}"));
        // Only a is in the new country, so the filter must reach the country through the
        // organization's region.
        var byCountry = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}?CountryId={countryId}"));
        var options = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/organization-select-two-list"));
        var form = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/{a.Id}/organization-for-update"));

        Assert.Equal(3, page.GetProperty("totalCount").GetInt64());
        Assert.Equal(prefix + "b", Assert.Single(page.GetProperty("items").EnumerateArray()).GetProperty("name").GetString());
        Assert.Equal(c.Id, Assert.Single(withoutPortal.GetProperty("items").EnumerateArray()).GetProperty("id").GetString());
        Assert.Null(c.UserId);
        Assert.Equal(a.Id, Assert.Single(byLogin.GetProperty("items").EnumerateArray()).GetProperty("id").GetString());
        Assert.Equal(a.Id, Assert.Single(byCountry.GetProperty("items").EnumerateArray()).GetProperty("id").GetString());
        Assert.Contains(options.EnumerateArray(), o => o.GetProperty("id").GetString() == a.Id && o.GetProperty("text").GetString() == prefix + "a");
        Assert.Equal(a.LoginUserName, form.GetProperty("loginUserName").GetString());
        // Both sides are strings, since CreatePlaceAsync returns the id as text.
        Assert.Equal(regionId, form.GetProperty("regionId").GetString());
    }

    /// <summary>
    /// Posts a place to its area's route and returns the new id as a string.
    /// </summary>
    private async Task<string> CreatePlaceAsync(string area, object body) =>
        (await AdminpanelApp.ValueAsync(await Client.PostAsJsonAsync($"/api/app/{area}", body))).GetProperty("id").GetString()!;

    [Fact]
    public async Task Delete_removes_the_organization_and_its_login_user()
    {
        var organization = await CreateAsync(Client);

        // Organization delete returns a boolean value, unlike the named lookups, which answer 204.
        var deleted = await AdminpanelApp.ValueAsync(await Client.DeleteAsync($"{Url}/{organization.Id}"));

        Assert.True(deleted.GetBoolean());
        Assert.Equal(HttpStatusCode.NotFound, (await Client.GetAsync($"{Url}/{organization.Id}")).StatusCode);
        // A count of 0 under the login name shows the login user was deleted with the
        // organization.
        Assert.Equal(0, (await UsersAsync(Client, new { userName = organization.LoginUserName })).GetProperty("totalCount").GetInt64());
    }

    [Fact]
    public async Task Without_portal_access_it_keeps_no_login_whatever_user_id_the_request_carries()
    {
        // An existing login user's id, sent below to see whether an organization without portal
        // access would take it over.
        var other = Guid.Parse((await CreateAsync(Client)).UserId!);
        var s = Guid.NewGuid().ToString("N");

        // The same suffix s is used for create and update, so the two bodies differ in nothing.
        var created = await AdminpanelApp.ValueAsync(await Client.PostAsJsonAsync(Url, Body(s, false, userId: other)));
        var updated = await AdminpanelApp.ValueAsync(await Client.PutAsJsonAsync($"{Url}/{created.GetProperty("id").GetString()}", Body(s, false, userId: other)));

        Assert.Equal(JsonValueKind.Null, created.GetProperty("userId").ValueKind);
        Assert.Equal(JsonValueKind.Null, updated.GetProperty("userId").ValueKind);
    }

    [Fact]
    public async Task A_login_name_or_email_in_use_a_phone_number_off_the_pattern_or_a_missing_name_is_refused()
    {
        var taken = await CreateAsync(Client);
        var s = Guid.NewGuid().ToString("N");

        // Each refused request starts from a fresh suffix s and changes one field, so only that
        // field can clash or fail.
        var sameLogin = await Client.PostAsJsonAsync(Url, Body(s, true, loginUserName: taken.LoginUserName));
        var sameEmail = await Client.PostAsJsonAsync(Url, Body(s, true, email: taken.Email));
        // ReadAsync is used here because this refusal is reported by an isFailed flag in the body
        // rather than by the status code.
        var badPhone = await AdminpanelApp.ReadAsync(await Client.PostAsJsonAsync(Url, Body(s, true, phoneNumber: "12345")));
        var noName = await Client.PostAsJsonAsync(Url, Body(s, true, name: ""));

        Assert.Equal(HttpStatusCode.Forbidden, sameLogin.StatusCode);
        // The error code returned for a login name already in use.
        Assert.Equal("ErrorCode:Adminpanel:410", (await AdminpanelApp.ReadAsync(sameLogin)).GetProperty("error").GetProperty("code").GetString());
        Assert.Equal(HttpStatusCode.Forbidden, sameEmail.StatusCode);
        Assert.True(badPhone.GetProperty("isFailed").GetBoolean());
        Assert.Equal(HttpStatusCode.BadRequest, noName.StatusCode);
        // None of the refused requests may leave a login user named with suffix s behind.
        Assert.Equal(0, (await UsersAsync(Client, new { userName = "login" + s })).GetProperty("totalCount").GetInt64());
    }
}
