/*
 * Tests the doctor endpoints and the handlers for GLAB doctor events. Doctors are made over HTTP
 * with Body, which derives name, user name, email and license number from one suffix, and the
 * identity user list helpers in OrganizationTests are used to show that each doctor's login user
 * follows it on create, update, activation and delete. GLAB events are published to EventQueue
 * under full type names built from Events, and GlabDoctorAsync polls the lookup by GLAB code until
 * the handler's work shows. Unique and NewCode give each test its own names and codes so tests
 * sharing the database do not meet.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using NPOI.XSSF.UserModel;
using Xunit;

namespace gardenor.lims.adminpanel.Tests;

/// <summary>
/// Doctors over HTTP, each with a login user in the "doctor" role, and GLAB's doctor events sent
/// to the program through RabbitMQ.
/// </summary>
[Collection(AppCollection.Name)]
public class DoctorTests
{
    /// <summary>
    /// Actions, ids and query strings are appended to this route with a slash.
    /// </summary>
    private const string Url = "/api/app/doctor";

    /// <summary>
    /// An event's name is this prefix plus the event class name, as passed to
    /// EventQueue.PublishAsync.
    /// </summary>
    private const string Events = "gardenor.lims.adminpanel.EventArgs.Doctor.";

    /// <summary>
    /// Static, so every doctor made in this class shares the same specialty and GLAB user ids,
    /// which the id list checks compare against.
    /// </summary>
    private static readonly Guid SpecialtyId = Guid.NewGuid();

    private static readonly Guid GlabUserId = Guid.NewGuid();

    private readonly HttpClient Client;

    public DoctorTests(AdminpanelApp app)
    {
        Client = app.Client;
    }

    /// <summary>
    /// 32 hex digits, enough to keep names, user names and emails apart across tests.
    /// </summary>
    private static string Unique() => Guid.NewGuid().ToString("N");

    // A GLAB doctor id that no other test uses.
    private static string NewCode() => Random.Shared.Next(1_000_000, int.MaxValue).ToString();

    /// <summary>
    /// Every field but code comes from the suffix or a default; a code, when given, comes back with
    /// an RD prefix. The default password is one the create accepts, while the refusal test passes
    /// a shorter one.
    /// </summary>
    internal static object Body(string suffix, string? code = null, string? userName = null, string? email = null, decimal patientDiscount = 10,
        object? address = null, object? additionalInfo = null, string? userPhoto = null, string? signatureImage = null, string password = "1q2w3E*") => new
    {
        code, name = "Doc" + suffix, surName = "Tor", userName = userName ?? "doc" + suffix, email = email ?? $"doc{suffix}@example.com",
        password, phoneNumber = "0700000000", isActive = true, patientDiscount, medicalLicenseNumber = "ML" + suffix, userPhoto, signatureImage,
        specialties = new[] { new { specialtyId = SpecialtyId, specialty = "Cardiology" } },
        glabUsers = new[] { new { glabUserId = GlabUserId, glabUserName = "glab" } }, address, additionalInfo,
    };

    /// <summary>
    /// Posts to the doctor action under Url and returns the created doctor.
    /// </summary>
    private async Task<JsonElement> CreateAsync(string? suffix = null, string? code = null) =>
        await AdminpanelApp.ValueAsync(await Client.PostAsJsonAsync($"{Url}/doctor", Body(suffix ?? Unique(), code)));

    private static string Id(JsonElement doctor) => doctor.GetProperty("id").GetString()!;

    private static string Text(JsonElement element, string property) => element.GetProperty(property).GetString()!;

    private async Task<JsonElement> GetAsync(string action) => await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/{action}"));

    // The doctor's login user as the user list returns it.
    private async Task<JsonElement> UserAsync(string userName) =>
        Assert.Single((await OrganizationTests.UsersAsync(Client, new { userName })).GetProperty("items").EnumerateArray());

    [Fact]
    public async Task A_created_doctor_has_a_login_user_in_the_doctor_role()
    {
        var code = NewCode();
        var doctor = await CreateAsync(code: code);

        var user = await UserAsync(Text(doctor, "userName"));

        // The GLAB id given at creation comes back with an RD prefix as the doctor's code.
        Assert.Equal("RD" + code, Text(doctor, "code"));
        Assert.Equal(Text(doctor, "userId"), Text(user, "id"));
        Assert.Equal(Text(doctor, "email"), Text(user, "email"));
        // The doctor role is found by name, and the login user's roleIds must include it.
        Assert.Contains(await OrganizationTests.OrganizationRoleIdAsync(Client, "doctor"), user.GetProperty("roleIds").EnumerateArray().Select(r => r.GetString()));
    }

    [Fact]
    public async Task Get_finds_the_doctor_by_id_login_user_and_GLAB_code_with_its_update_form_and_lists()
    {
        var code = NewCode();
        var doctor = await CreateAsync(code: code);

        var byId = await GetAsync(Id(doctor));
        var byUser = await GetAsync($"{Text(doctor, "userId")}/by-user-id");
        // The lookup by GLAB code takes the bare number, not the RD-prefixed code.
        var byCode = await GetAsync($"doctor-by-glab-code?code={code}");
        var form = await GetAsync($"{Id(doctor)}/update-doctor");
        var glabUsers = await GetAsync($"{Id(doctor)}/doctor-glab-users-ids-list");
        var specialties = await GetAsync($"{Id(doctor)}/doctor-specialties-ids-list");

        Assert.Equal(Text(doctor, "name"), Text(byId, "name"));
        Assert.Equal("Cardiology", byId.GetProperty("specialties")[0].GetProperty("specialty").GetString());
        Assert.Equal(Id(doctor), Id(byUser));
        Assert.Equal(Id(doctor), Id(byCode));
        Assert.Equal(Text(doctor, "userName"), Text(form, "userName"));
        // The id lists answer the shared static ids that Body sends.
        Assert.Equal(GlabUserId.ToString(), glabUsers[0].GetString());
        Assert.Equal(SpecialtyId.ToString(), specialties[0].GetString());
    }

    [Fact]
    public async Task Lists_filter_sort_and_page_and_the_select_and_auto_complete_lists_hold_it()
    {
        var prefix = "List" + Unique();
        var a = await CreateAsync(prefix + "a");
        var b = await CreateAsync(prefix + "b");

        // The prefix filter matches a and b (total 2); sorted by name descending that is b, a, so
        // skip 1, take 1 leaves a.
        var page = await GetAsync($"?Name=Doc{prefix}&Sorting=name%20desc&SkipCount=1&MaxResultCount=1");
        var byUserName = await GetAsync($"?UserName=doc{prefix}b");
        var names = await GetAsync($"doctor-names-for-auto-complete?term=Doc{prefix}a");
        var userNames = await GetAsync($"doctor-user-names-for-auto-complete?term=doc{prefix}b");
        var options = await GetAsync("doctors-select-two-list");

        Assert.Equal(2, page.GetProperty("totalCount").GetInt64());
        Assert.Equal(Id(a), Id(Assert.Single(page.GetProperty("items").EnumerateArray())));
        Assert.Equal(Id(b), Id(Assert.Single(byUserName.GetProperty("items").EnumerateArray())));
        // Auto-complete text is the name and surname joined by a space.
        Assert.Equal($"Doc{prefix}a Tor", Text(Assert.Single(names.GetProperty("results").EnumerateArray()), "text"));
        Assert.Equal(Id(b), Id(Assert.Single(userNames.GetProperty("results").EnumerateArray())));
        Assert.Contains(options.GetProperty("results").EnumerateArray(), o => Id(o) == Id(a));
    }

    [Fact]
    public async Task Update_changes_the_doctor_and_its_login_user()
    {
        var doctor = await CreateAsync();
        var s = Unique();

        // Body with a new suffix changes name, user name and email together.
        var updated = await AdminpanelApp.ValueAsync(await Client.PutAsJsonAsync($"{Url}/{Id(doctor)}/doctor", Body(s)));
        var user = await UserAsync("doc" + s);

        Assert.Equal("Doc" + s, Text(updated, "name"));
        // The user id is unchanged, so the login user was updated in place rather than replaced.
        Assert.Equal(Text(doctor, "userId"), Text(user, "id"));
        Assert.Equal($"doc{s}@example.com", Text(user, "email"));
        Assert.Equal("Doc" + s, Text(user, "name"));
    }

    [Fact]
    public async Task Update_replaces_a_password_changed_elsewhere_and_a_refused_one_changes_no_login_user()
    {
        var s = Unique();
        var doctor = await AdminpanelApp.ValueAsync(await Client.PostAsJsonAsync($"{Url}/doctor", Body(s)));
        // The password is first changed through the identity user endpoint, so the doctor update
        // must replace a password it did not set.
        await Client.PutAsJsonAsync($"/api/app/identity-user/{Text(doctor, "userId")}",
            new { userName = "doc" + s, email = $"doc{s}@example.com", phoneNumber = "0700000000", password = "3e4R5t%" });

        var replaced = await AdminpanelApp.ReadAsync(await Client.PutAsJsonAsync($"{Url}/{Id(doctor)}/doctor", Body(s, password: "9o8I7u&")));
        // A short password together with a new user name; this update fails.
        var refused = await AdminpanelApp.ReadAsync(await Client.PutAsJsonAsync($"{Url}/{Id(doctor)}/doctor", Body(s, userName: "other" + s, password: "abc")));

        Assert.True(replaced.GetProperty("isSuccess").GetBoolean(), replaced.ToString());
        Assert.True(refused.GetProperty("isFailed").GetBoolean());
        // The login user is still found under the old user name with the same id, so the failed
        // update changed nothing on it.
        Assert.Equal(Text(doctor, "userId"), Text(await UserAsync("doc" + s), "id"));
    }

    [Fact]
    public async Task Update_deletes_the_photo_and_signature_it_replaces()
    {
        // Four stored files: two used at creation and two swapped in by the update.
        var (oldPhoto, oldSignature, newPhoto, newSignature) = (GlabUserTests.StoreFile(), GlabUserTests.StoreFile(), GlabUserTests.StoreFile(), GlabUserTests.StoreFile());
        var s = Unique();
        var doctor = await AdminpanelApp.ValueAsync(await Client.PostAsJsonAsync($"{Url}/doctor", Body(s, userPhoto: oldPhoto, signatureImage: oldSignature)));

        await AdminpanelApp.ValueAsync(await Client.PutAsJsonAsync($"{Url}/{Id(doctor)}/doctor", Body(s, userPhoto: newPhoto, signatureImage: newSignature)));

        // The replaced photo and signature are removed while the new ones stay.
        Assert.False(GlabUserTests.FileExists(oldPhoto) || GlabUserTests.FileExists(oldSignature));
        Assert.True(GlabUserTests.FileExists(newPhoto) && GlabUserTests.FileExists(newSignature));
    }

    [Fact]
    public async Task Deactivating_and_activating_switches_the_doctor_and_its_login_user()
    {
        var doctor = await CreateAsync();

        // The new state goes in the query and the post has no body.
        var off = await AdminpanelApp.ValueAsync(await Client.PostAsync($"{Url}/{Id(doctor)}/toggle-user-activation?isActive=false", null));
        // The login user is read between the two toggles to see it was switched off as well.
        var userOff = await UserAsync(Text(doctor, "userName"));
        var on = await AdminpanelApp.ValueAsync(await Client.PostAsync($"{Url}/{Id(doctor)}/toggle-user-activation?isActive=true", null));

        Assert.False(off.GetProperty("isActive").GetBoolean());
        Assert.False(userOff.GetProperty("isActive").GetBoolean());
        Assert.True(on.GetProperty("isActive").GetBoolean());
        Assert.True((await UserAsync(Text(doctor, "userName"))).GetProperty("isActive").GetBoolean());
    }

    [Fact]
    public async Task Export_downloads_the_filtered_doctors_as_a_workbook()
    {
        var doctor = await CreateAsync();

        // The export body filters by user name, so only this doctor lands in the sheet.
        var response = await Client.PostAsJsonAsync($"{Url}/export-doctor", new { userName = Text(doctor, "userName") });
        using var workbook = new XSSFWorkbook(await response.Content.ReadAsStreamAsync());
        var sheet = workbook.GetSheetAt(0);
        var cells = sheet.GetRow(1).Cells.Select(c => c.ToString()).ToList();

        // LastRowNum 1 means a header row and one data row.
        Assert.Equal(1, sheet.LastRowNum);
        Assert.Contains(Text(doctor, "name"), cells);
        Assert.Contains(Text(doctor, "email"), cells);
        // The doctor's id is not among the exported cells.
        Assert.DoesNotContain(Id(doctor), cells);
    }

    [Fact]
    public async Task Delete_removes_the_doctor_and_its_login_user()
    {
        var doctor = await CreateAsync();

        var deleted = await AdminpanelApp.ReadAsync(await Client.DeleteAsync($"{Url}/{Id(doctor)}/doctor"));

        Assert.True(deleted.GetProperty("isSuccess").GetBoolean());
        Assert.Equal(HttpStatusCode.NotFound, (await Client.GetAsync($"{Url}/{Id(doctor)}")).StatusCode);
        // A user list filtered by the old user name is empty, so the login user went with the
        // doctor.
        Assert.Equal(0, (await OrganizationTests.UsersAsync(Client, new { userName = Text(doctor, "userName") })).GetProperty("totalCount").GetInt64());
    }

    [Fact]
    public async Task A_user_name_or_email_in_use_an_invalid_discount_or_an_update_without_email_is_refused()
    {
        var taken = await CreateAsync(code: NewCode());
        var s = Unique();

        // A clash on user name or email is a failed result with a message, while the discount over
        // 100 and the update with an empty email are 400s from validation.
        var sameUserName = await AdminpanelApp.ReadAsync(await Client.PostAsJsonAsync($"{Url}/doctor", Body(s, userName: Text(taken, "userName"))));
        var sameEmail = await AdminpanelApp.ReadAsync(await Client.PostAsJsonAsync($"{Url}/doctor", Body(s, email: Text(taken, "email"))));
        var discount = await Client.PostAsJsonAsync($"{Url}/doctor", Body(s, patientDiscount: 101));
        var noEmail = await Client.PutAsJsonAsync($"{Url}/{Id(taken)}/doctor", Body(s, email: ""));
        var unknownCode = await AdminpanelApp.ReadAsync(await Client.GetAsync($"{Url}/doctor-by-glab-code?code=none{s}"));

        Assert.Equal($"User with Username: {Text(taken, "userName")} already exists.", Text(sameUserName.GetProperty("errors")[0], "message"));
        Assert.Equal($"User with Email: {Text(taken, "email")} already exists.", Text(sameEmail.GetProperty("errors")[0], "message"));
        Assert.Equal(HttpStatusCode.BadRequest, discount.StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, noEmail.StatusCode);
        Assert.True(unknownCode.GetProperty("isFailed").GetBoolean());
        // No login user with this suffix's user name exists afterwards, so none of the refused
        // creates left one behind.
        Assert.Equal(0, (await OrganizationTests.UsersAsync(Client, new { userName = "doc" + s })).GetProperty("totalCount").GetInt64());
    }

    // The doctor with the GLAB code once the condition holds, as handlers run when their messages arrive.
    private async Task<JsonElement> GlabDoctorAsync(string code, Func<JsonElement, bool> done)
    {
        // Polls the lookup by GLAB code until it succeeds and done accepts the doctor; the assert
        // below checks the returned body again and prints it if the lookup never succeeded.
        var body = await GlabAnalysisTests.EventuallyAsync(
            async () => await AdminpanelApp.ReadAsync(await Client.GetAsync($"{Url}/doctor-by-glab-code?code={code}")),
            b => b.GetProperty("isSuccess").GetBoolean() && done(b.GetProperty("value")));
        Assert.True(body.GetProperty("isSuccess").GetBoolean(), body.ToString());
        return body.GetProperty("value");
    }

    /// <summary>
    /// Mobile stays null unless given, and tenantName is empty.
    /// </summary>
    private static object ReferringDoctor(string code, string name, string? mobile = null) => new
    {
        code, name, password = "1q2w3E*", note = "Note " + name, mobile, tenantName = "",
    };

    [Fact]
    public async Task A_referring_doctor_created_in_GLAB_becomes_an_active_doctor_with_a_login_user()
    {
        var code = NewCode();

        // The created event carries no mobile, yet the doctor below gets a phone number from the
        // handler.
        await EventQueue.PublishAsync(Events + "ReferringDoctorCreatedEto", ReferringDoctor(code, "Glab" + code));
        var doctor = await GlabDoctorAsync(code, _ => true);

        Assert.Equal("RD" + code, Text(doctor, "code"));
        Assert.Equal("Glab" + code, Text(doctor, "name"));
        Assert.True(doctor.GetProperty("isActive").GetBoolean());
        Assert.Equal("01211111111", Text(doctor, "phoneNumber"));
        // The handler names the login user RD plus the code.
        Assert.Equal(Text(doctor, "userId"), Text(await UserAsync("RD" + code), "id"));
    }

    [Fact]
    public async Task A_referring_doctor_updated_in_GLAB_is_created_when_unknown_and_then_updated()
    {
        var code = NewCode();

        // An update event for a code no doctor has creates the doctor.
        await EventQueue.PublishAsync(Events + "ReferringDoctorUpdatedEto", ReferringDoctor(code, "First" + code));
        var created = await GlabDoctorAsync(code, _ => true);
        await EventQueue.PublishAsync(Events + "ReferringDoctorUpdatedEto", ReferringDoctor(code, "Second" + code, "0711111111"));
        // Waits for the second name, since the lookup already succeeds once the first event is
        // handled.
        var updated = await GlabDoctorAsync(code, d => Text(d, "name") == "Second" + code);

        // The same id shows the second event changed the doctor the first one created.
        Assert.Equal(Id(created), Id(updated));
        Assert.Equal("Note Second" + code, Text(updated, "note"));
        Assert.Equal("0711111111", Text(updated, "phoneNumber"));
        Assert.Equal("RD" + code, Text(updated, "userName"));
        Assert.Equal("Second" + code, Text(await UserAsync("RD" + code), "name"));
    }

    [Fact]
    public async Task Doctors_merged_away_in_GLAB_are_deactivated()
    {
        var code = NewCode();
        var doctor = await CreateAsync(code: code);

        // Source ids are GLAB ints, which is why NewCode stays below int.MaxValue.
        await EventQueue.PublishAsync(Events + "DoctorMergedEto", new { sourceDoctorIds = new[] { int.Parse(code) }, tenantName = "" });
        // Waits until the doctor reads as inactive.
        var merged = await GlabDoctorAsync(code, d => !d.GetProperty("isActive").GetBoolean());

        Assert.False(merged.GetProperty("isActive").GetBoolean());
        Assert.False((await UserAsync(Text(doctor, "userName"))).GetProperty("isActive").GetBoolean());
    }
}
