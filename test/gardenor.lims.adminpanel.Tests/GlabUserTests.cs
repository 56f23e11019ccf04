/*
 * Drives the staff-user HTTP API from end to end through the shared app client: create, read,
 * list, update, activate, delete, password reset, branch roles and the count comparison sync.
 * CreateAsync builds a unique user from a GUID suffix through Body and returns a Staff record,
 * which later requests and assertions use as their key. Tests that expect an event bind a queue
 * listener before the action that sends it, then wait for the matching message. Reads that depend
 * on handled messages are polled through EventuallyAsync. Some checks query or write the database
 * directly, and the file tests write records into the folder named in appsettings.json.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Xunit;

namespace gardenor.lims.adminpanel.Tests;

/// <summary>
/// Staff users (GLAB users): each has a login user in the "glabuser" role and is kept in GLAB through
/// the GLAB user stand-ins.
/// </summary>
[Collection(AppCollection.Name)]
public class GlabUserTests
{
    public const string Url = "/api/app/glab-user";

    /// <summary>
    /// Prefix of the event names; each test appends an event name to it, such as
    /// "SendCreateGlabUser", before binding.
    /// </summary>
    private const string Events = "shared.GlabUsers.";

    private readonly HttpClient Client;

    public GlabUserTests(AdminpanelApp app)
    {
        Client = app.Client;
    }

    /// <summary>
    /// Id is the staff user's id and UserId is its login user's id. Suffix is the GUID hex put into
    /// every unique field, so UserName and Email rebuild exactly what Body sent.
    /// </summary>
    public record Staff(string Id, string UserId, string Suffix, string Code)
    {
        public string UserName => "staff" + Suffix;

        public string Email => $"staff{Suffix}@example.com";
    }

    /// <summary>
    /// Random.Shared.Next includes the lower bound and excludes the upper one, so a code always has
    /// nine or ten digits. Two creates can still draw the same code, although the range makes that
    /// unlikely.
    /// </summary>
    public static string NewCode() => Random.Shared.Next(100_000_000, int.MaxValue).ToString();

    /// <summary>
    /// Null email or givenName falls back to a value built from the suffix, but an empty string is
    /// kept and sent, which the refusal test relies on. Passing password: null sends a null
    /// password. Code defaults to null. Attachments become an empty array rather than null, while
    /// userPhoto and additionalInfo are sent as null when not given.
    /// </summary>
    private static object Body(string suffix, string? code = null, string? givenName = null, string? email = null, string? password = OrganizationTests.Password,
        string? phoneNumber = "0700000000", string[]? attachments = null, string? userPhoto = null, object[]? additionalInfo = null) => new
    {
        code, userName = "staff" + suffix, email = email ?? $"staff{suffix}@example.com", password, phoneNumber, givenName = givenName ?? "Given" + suffix,
        middleName = "Middle", lastName = "Last", isActive = true, employeeID = "E" + suffix, identityNumber = "I" + suffix,
        attachments = attachments ?? Array.Empty<string>(), userPhoto, additionalInfo,
    };

    /// <summary>
    /// The "N" format gives 32 hex digits with no hyphens, so each call gets its own user name,
    /// email, employee ID and identity number.
    /// </summary>
    public static async Task<Staff> CreateAsync(HttpClient client, string? givenName = null, string[]? attachments = null, string? userPhoto = null)
    {
        var suffix = Guid.NewGuid().ToString("N");
        var code = NewCode();
        var value = await AdminpanelApp.ValueAsync(await client.PostAsJsonAsync($"{Url}/glab-user",
            Body(suffix, code, givenName, attachments: attachments, userPhoto: userPhoto)));
        // GetProperty throws if the response value lacks "id" or "userId", so a malformed create
        // fails here instead of in a later assertion.
        return new Staff(value.GetProperty("id").GetString()!, value.GetProperty("userId").GetString()!, suffix, code);
    }

    public static async Task<JsonElement> GetAsync(HttpClient client, string id) => await AdminpanelApp.ValueAsync(await client.GetAsync($"{Url}/{id}"));

    /// <summary>
    /// Returns the raw response instead of unwrapping it, so callers can assert on status codes, as
    /// the refusal test does.
    /// </summary>
    private Task<HttpResponseMessage> UpdateAsync(Staff staff, object body) => Client.PutAsJsonAsync($"{Url}/{staff.Id}/glab-user", body);

    /// <summary>
    /// Filters login users by user name and takes the first item. The name carries the 32-digit
    /// suffix, so that item is this staff user's login user; indexing an empty list throws.
    /// </summary>
    private async Task<JsonElement> LoginUserAsync(Staff staff) =>
        (await OrganizationTests.UsersAsync(Client, new { userName = staff.UserName })).GetProperty("items")[0];

    // What read returns once done holds, reading for up to twenty seconds while an event is handled.
    // Programs running at once share the "adminpanel" queue and another one may take the event, so
    // send, when given, sends it again every second.
    public static async Task<JsonElement> EventuallyAsync(Func<Task<JsonElement>> read, Func<JsonElement, bool> done, Func<Task>? send = null)
    {
        // Attempts run from 0 to 100, giving 101 reads with 200 ms pauses between them, about
        // twenty seconds in all. On attempt 100 the last value is returned even if done is still
        // false, so the caller's assertions report the failure.
        for (var attempt = 0; ; attempt++)
        {
            // Sends run on attempts 0, 5, 10 and so on, before the read, so the first send comes
            // before the first read and there are at most 21 sends.
            if (send != null && attempt % 5 == 0)
            {
                await send();
            }

            var value = await read();
            if (done(value) || attempt == 100)
            {
                return value;
            }

            await Task.Delay(200);
        }
    }

    public static string Id(JsonElement value) => value.GetProperty("id").GetString()!;

    [Fact]
    public async Task Created_it_has_a_login_user_in_the_glabuser_role_and_its_GLAB_code_and_is_sent_on()
    {
        // The binding is made before the create so the event cannot be sent before anything
        // listens for it; await using releases the binding when the test ends.
        await using var sent = await EventQueue.BindAsync(Events + "SendCreateGlabUser");

        var staff = await CreateAsync(Client);

        // The lookup by the random code sent in Body must lead back to the same staff user.
        var byCode = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/glab-user-by-glab-code?code={staff.Code}"));
        var roles = await AdminpanelApp.ReadAsync(await Client.GetAsync("/api/app/identity-role?Filter=glabuser&MaxResultCount=1000"));
        // Single with an exact name match is needed because the Filter may return other roles as
        // well; it throws if there is no role named exactly "glabuser" or more than one.
        var roleId = roles.GetProperty("items").EnumerateArray().Single(r => r.GetProperty("name").GetString() == "glabuser").GetProperty("id").GetString();
        var loginUser = await LoginUserAsync(staff);
        // The create event's "userId" field holds the staff user's id, not the login user's id.
        var eto = await sent.NextAsync(e => e.GetProperty("userId").GetString() == staff.Id);
        Assert.Equal(staff.Id, Id(byCode));
        Assert.Equal(staff.UserId, Id(loginUser));
        Assert.Equal(staff.Email, loginUser.GetProperty("email").GetString());
        Assert.Contains(roleId, loginUser.GetProperty("roleIds").EnumerateArray().Select(r => r.GetString()));
        Assert.Equal(staff.UserName, eto.GetProperty("userName").GetString());
    }

    [Fact]
    public async Task Reads_lists_and_select_lists_hold_it()
    {
        // All three given names share this prefix, so the Name filter sees only these three users.
        // Sorted by givenName descending they come as c, b, a; SkipCount=1 with MaxResultCount=1
        // then yields b, while totalCount stays 3.
        var prefix = "List" + Guid.NewGuid().ToString("N");
        var a = await CreateAsync(Client, prefix + "a");
        await CreateAsync(Client, prefix + "b");
        await CreateAsync(Client, prefix + "c");

        var value = await GetAsync(Client, a.Id);
        var byUserName = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/glab-user-by-glab-user-name?userName={a.UserName}"));
        var form = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/{a.Id}/update-glab-user"));
        var page = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}?Name={prefix}&Sorting=givenName%20desc&SkipCount=1&MaxResultCount=1"));
        // "E" plus the suffix is unique to user a, so exactly one item must match.
        var byEmployee = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}?EmployeeID=E{a.Suffix}&IsActive=true"));
        // The term is the suffix in upper case while the stored user name is lower case, so this
        // match needs the search to ignore case.
        var names = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/user-names-for-auto-complete?term={a.Suffix.ToUpper()}"));
        var options = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/select-two-glab-user-list"));
        var userNames = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/glab-user-name-select-list"));

        Assert.Equal(prefix + "a", value.GetProperty("givenName").GetString());
        Assert.Equal("I" + a.Suffix, value.GetProperty("identityNumber").GetString());
        Assert.Equal(a.Id, Id(byUserName));
        Assert.Equal(a.Email, form.GetProperty("email").GetString());
        Assert.Equal(3, page.GetProperty("totalCount").GetInt64());
        Assert.Equal(prefix + "b", Assert.Single(page.GetProperty("items").EnumerateArray()).GetProperty("givenName").GetString());
        Assert.Equal(a.Id, Id(Assert.Single(byEmployee.GetProperty("items").EnumerateArray())));
        Assert.Equal(a.UserName, Assert.Single(names.GetProperty("results").EnumerateArray()).GetProperty("text").GetString());
        // The option text joins given, middle and last names with spaces, so it reads as the
        // prefix plus "a Middle Last".
        Assert.Contains(options.EnumerateArray(), o => Id(o) == a.Id && o.GetProperty("text").GetString() == $"{prefix}a Middle Last");
        // In the user-name select list, the "id" of each option is the user name itself.
        Assert.Contains(userNames.EnumerateArray(), o => o.GetProperty("id").GetString() == a.UserName);
    }

    // A file as the file management stand-in keeps it: its bytes, and beside them its record <id>.json.
    private static readonly string FilesFolder = Path.GetFullPath(JsonDocument.Parse(File.ReadAllText("appsettings.json"))
        .RootElement.GetProperty("FileManagement").GetProperty("Folder").GetString()!);

    /// <summary>
    /// Writes a three-byte PDF under a fresh GUID, with its JSON record beside it, and returns the
    /// GUID. CreateDirectory does nothing if the folder exists. FilesFolder is read once, when the
    /// class is first used, from appsettings.json in the working directory; if that key is missing,
    /// the type fails to initialize.
    /// </summary>
    internal static string StoreFile()
    {
        var id = Guid.NewGuid();
        Directory.CreateDirectory(FilesFolder);
        File.WriteAllBytes(Path.Combine(FilesFolder, id + ".pdf"), new byte[] { 1, 2, 3 });
        File.WriteAllText(Path.Combine(FilesFolder, id + ".json"),
            JsonSerializer.Serialize(new { Id = id, FilePath = id + ".pdf", OriginalName = "file.pdf", ContentType = "application/pdf" }));
        return id.ToString();
    }

    /// <summary>
    /// Only the JSON record is checked; after an update, this shows which stored files the program
    /// deleted.
    /// </summary>
    internal static bool FileExists(string id) => File.Exists(Path.Combine(FilesFolder, id + ".json"));

    [Fact]
    public async Task Update_changes_the_user_and_its_login_user_and_deletes_the_files_it_replaces()
    {
        // Five separate files: kept stays among the attachments, replaced is dropped from them,
        // added joins them, and newPhoto replaces oldPhoto.
        var (kept, replaced, oldPhoto, added, newPhoto) = (StoreFile(), StoreFile(), StoreFile(), StoreFile(), StoreFile());
        var staff = await CreateAsync(Client, attachments: new[] { kept, replaced }, userPhoto: oldPhoto);
        // Values for this type must be digits only, and "42" matches that pattern.
        var type = await AdminpanelApp.ValueAsync(await Client.PostAsJsonAsync("/api/app/additional-info-type",
            new { name = "Type" + staff.Suffix, validationRegex = "^[0-9]+$", userObligatoriness = 1 }));
        var email = $"new{staff.Suffix}@example.com";
        // Bound after the create, so this listener should see only the update event.
        await using var sent = await EventQueue.BindAsync(Events + "SendUpdateGlabUser");

        // Reusing staff.Suffix keeps the user name, employee ID and identity number; only the
        // given name, email, attachments, photo and additional info change.
        await AdminpanelApp.ValueAsync(await UpdateAsync(staff, Body(staff.Suffix, givenName: "Renamed", email: email, attachments: new[] { kept, added },
            userPhoto: newPhoto, additionalInfo: new object[] { new { additionalInfoTypeId = Id(type), additionalInfoTypeName = "Type", additionalInfoValue = "42" } })));

        var value = await GetAsync(Client, staff.Id);
        var eto = await sent.NextAsync(e => e.GetProperty("id").GetString() == staff.Id);
        Assert.Equal("Renamed", value.GetProperty("givenName").GetString());
        // The attachments must come back in the order sent, with kept first and added second.
        Assert.Equal(new[] { kept, added }, value.GetProperty("attachments").EnumerateArray().Select(a => a.GetString()));
        Assert.Equal("42", Assert.Single(value.GetProperty("additionalInfo").EnumerateArray()).GetProperty("additionalInfoValue").GetString());
        Assert.Equal(email, (await LoginUserAsync(staff)).GetProperty("email").GetString());
        Assert.Equal(email, eto.GetProperty("email").GetString());
        // Files that leave the user's attachments or photo are removed from storage, while files
        // still in use remain.
        Assert.False(FileExists(replaced));
        Assert.False(FileExists(oldPhoto));
        Assert.True(FileExists(kept) && FileExists(added) && FileExists(newPhoto));
    }

    [Fact]
    public async Task Deactivate_and_activate_switch_the_user_and_its_login_user()
    {
        var staff = await CreateAsync(Client);

        var deactivated = await AdminpanelApp.ValueAsync(await Client.PostAsync($"{Url}/{staff.Id}/deactivate-user", null));
        // Read between the two calls, to show that deactivation also reached the login user.
        var inactiveLogin = await LoginUserAsync(staff);
        var activated = await AdminpanelApp.ValueAsync(await Client.PostAsync($"{Url}/{staff.Id}/activate-user", null));

        Assert.False(deactivated.GetProperty("isActive").GetBoolean());
        Assert.False(inactiveLogin.GetProperty("isActive").GetBoolean());
        Assert.True(activated.GetProperty("isActive").GetBoolean());
        Assert.True((await GetAsync(Client, staff.Id)).GetProperty("isActive").GetBoolean());
        Assert.True((await LoginUserAsync(staff)).GetProperty("isActive").GetBoolean());
    }

    [Fact]
    public async Task Delete_removes_the_user_and_its_login_user_and_is_sent_on()
    {
        var staff = await CreateAsync(Client);
        await using var sent = await EventQueue.BindAsync(Events + "SendDeleteGlabUser");

        // The delete response is read as a whole, because its body carries the isSuccess flag.
        var deleted = await AdminpanelApp.ReadAsync(await Client.DeleteAsync($"{Url}/{staff.Id}/glab-user"));

        Assert.True(deleted.GetProperty("isSuccess").GetBoolean());
        Assert.Equal(HttpStatusCode.NotFound, (await Client.GetAsync($"{Url}/{staff.Id}")).StatusCode);
        Assert.Equal(0, (await OrganizationTests.UsersAsync(Client, new { userName = staff.UserName })).GetProperty("totalCount").GetInt64());
        // In the delete event, "id" is the staff user's id and "userId" is the login user's id.
        Assert.Equal(staff.UserId, (await sent.NextAsync(e => e.GetProperty("id").GetString() == staff.Id)).GetProperty("userId").GetString());
    }

    /// <summary>
    /// Reads the hash straight from the AbpUsers table, because no endpoint returns it. Single
    /// throws unless exactly one row matches.
    /// </summary>
    public static async Task<string> PasswordHashAsync(string userId) =>
        (string)(await TestDatabase.QueryAsync("SELECT \"PasswordHash\" FROM \"AbpUsers\" WHERE \"Id\" = @id", ("id", Guid.Parse(userId)))).Single()["PasswordHash"];

    [Fact]
    public async Task Reset_password_changes_the_login_users_password()
    {
        var staff = await CreateAsync(Client);
        var hash = await PasswordHashAsync(staff.UserId);

        // The reset is addressed by the staff user's id, and the response echoes the new password.
        var value = await AdminpanelApp.ValueAsync(await Client.PostAsJsonAsync($"{Url}/reset-password",
            new { id = staff.Id, newPassword = "2w3e4R$", confirmPassword = "2w3e4R$" }));

        Assert.Equal("2w3e4R$", value.GetProperty("password").GetString());
        Assert.NotEqual(hash, await PasswordHashAsync(staff.UserId));
    }

    [Fact]
    public async Task A_password_with_a_colon_is_hashed_as_any_other()
    {
        var s = Guid.NewGuid().ToString("N");

        // Creates a user whose password contains a colon; the stored value must differ from the
        // plain text, so the password was hashed.
        var value = await AdminpanelApp.ValueAsync(await Client.PostAsJsonAsync($"{Url}/glab-user", Body(s, NewCode(), password: "1q2w:3E*")));

        Assert.NotEqual("1q2w:3E*", await PasswordHashAsync(value.GetProperty("userId").GetString()!));
    }

    [Fact]
    public async Task A_refused_new_password_keeps_the_old_one()
    {
        var staff = await CreateAsync(Client);
        var hash = await PasswordHashAsync(staff.UserId);

        // "abc" is refused, the result carries isFailed, and the stored hash must be unchanged.
        var refused = await AdminpanelApp.ReadAsync(await Client.PostAsJsonAsync($"{Url}/reset-password", new { id = staff.Id, newPassword = "abc", confirmPassword = "abc" }));

        Assert.True(refused.GetProperty("isFailed").GetBoolean());
        Assert.Equal(hash, await PasswordHashAsync(staff.UserId));
    }

    [Fact]
    public async Task A_login_user_who_is_no_staff_user_gets_a_failed_result_and_still_joins_its_branches()
    {
        // A doctor gets a login user of its own, which has no staff user attached.
        var doctor = await AdminpanelApp.ValueAsync(await Client.PostAsJsonAsync("/api/app/doctor/doctor", DoctorTests.Body(Guid.NewGuid().ToString("N"))));
        var (userId, branch) = (doctor.GetProperty("userId").GetString(), await BranchTests.CreateAsync(Client));

        // Asking for the branch roles of that login user returns a failed result, not an error
        // status.
        var roles = await AdminpanelApp.ReadAsync(await Client.PutAsync($"{Url}/glab-user-authority-branch-roles?userId={userId}", null));
        // Branch users are read until the list is non-empty, and the authority event is published
        // again every second until then.
        var users = await EventuallyAsync(async () => await AdminpanelApp.ValueAsync(await Client.GetAsync($"{BranchTests.Url}/branch-users?branchId={branch}")),
            v => v.GetArrayLength() > 0,
            () => EventQueue.PublishAsync("AbpExt.BranchAuthority.Abstractions.BranchAuthorityEto", new { userId, branchIds = new[] { branch } }));

        Assert.True(roles.GetProperty("isFailed").GetBoolean());
        Assert.Equal(userId, Assert.Single(users.EnumerateArray()).GetProperty("userId").GetString());
    }

    [Fact]
    public async Task Branches_come_from_the_branch_authority_module()
    {
        var staff = await CreateAsync(Client);
        // Only main is named with the suffix, so its name can be found in the response's raw text.
        var (main, other) = (await BranchTests.CreateAsync(Client, "Main" + staff.Suffix), await BranchTests.CreateAsync(Client));

        // The branch authority module sends the user's branches, and learns the branch names from the events that the branch app
        // service sends.
        var updated = await EventuallyAsync(async () => await AdminpanelApp.ValueAsync(
                await Client.PutAsync($"{Url}/glab-user-authority-branch-roles?userId={staff.UserId}", null)), v => v.GetRawText().Contains("Main" + staff.Suffix),
            async () =>
            {
                // The name event is published before the authority event, so the branch name is
                // known when the user's branches arrive; other gets no name.
                await EventQueue.PublishAsync("AbpExt.BranchAuthority.Abstractions.AuthorityBranchCreatedEto", new { id = main, name = "Main" + staff.Suffix });
                await EventQueue.PublishAsync("AbpExt.BranchAuthority.Abstractions.BranchAuthorityEto", new { userId = staff.UserId, branchIds = new[] { main, other } });
            });

        // One listing is fetched by staff id and the other by login user id; the two must match
        // exactly.
        var roles = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/{staff.Id}/glab-user-branch-role-dto-list"));
        var byUserId = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/{staff.UserId}/glab-user-branch-role-dto-list-by-user-id"));
        // No branch configuration marked as default was sent, so the list of default roles is
        // empty.
        var defaults = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/glab-user-default-branch-roles-by-user-id?userId={staff.UserId}"));
        // The branch other was just created and only this user was given it, so the BranchIds
        // filter returns only this user.
        var byBranch = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}?BranchIds={other}"));
        var sentToGlab = await AdminpanelApp.ReadAsync(await Client.PutAsJsonAsync($"{Url}/user-branches-in-glab", new { userId = staff.UserId, branchIds = new[] { main } }));

        Assert.Equal(2, updated.GetProperty("userBranchRoles").GetArrayLength());
        Assert.Equal(2, roles.GetProperty("totalCount").GetInt32());
        var mainRoles = roles.GetProperty("items").EnumerateArray().Single(r => r.GetProperty("authorityBranchId").GetString() == main);
        Assert.Equal("Main" + staff.Suffix, mainRoles.GetProperty("authorityBranchName").GetString());
        Assert.Equal(roles.GetRawText(), byUserId.GetRawText());
        Assert.Empty(defaults.EnumerateArray());
        Assert.Equal(staff.Id, Id(Assert.Single(byBranch.GetProperty("items").EnumerateArray())));
        Assert.True(sentToGlab.GetProperty("isSuccess").GetBoolean());
    }

    [Fact]
    public async Task Roles_and_the_default_branch_come_from_the_branch_authority_module()
    {
        var staff = await CreateAsync(Client);
        var (main, other) = (await BranchTests.CreateAsync(Client), await BranchTests.CreateAsync(Client));
        // The role name carries the suffix, so the Roles filter can match only this staff user.
        var role = "cashier" + staff.Suffix;

        // Publishes a configuration in which main is the default branch with roles "admin" and
        // role, and other holds "nurse"; the roles are read until role appears.
        var updated = await EventuallyAsync(async () => await AdminpanelApp.ValueAsync(
                await Client.PutAsync($"{Url}/glab-user-authority-branch-roles?userId={staff.UserId}", null)), v => v.GetRawText().Contains(role),
            () => EventQueue.PublishAsync("AbpExt.BranchAuthority.Abstractions.BranchAuthorityEto", new
            {
                userId = staff.UserId, branchIds = new[] { main, other }, userAuthorityBranchConfigurations = new object[]
                {
                    new { authorityBranchId = main, roles = new[] { "admin", role }, isDefault = true },
                    new { authorityBranchId = other, roles = new[] { "nurse" }, isDefault = false },
                },
            }));
        var defaults = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/glab-user-default-branch-roles-by-user-id?userId={staff.UserId}"));
        var byRole = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}?Roles={role}"));
        var isDefault = await AdminpanelApp.ValueAsync(await Client.PostAsync($"{BranchTests.Url}/is-default-branch?branchId={main}", null));
        var otherIsDefault = await AdminpanelApp.ValueAsync(await Client.PostAsync($"{BranchTests.Url}/is-default-branch?branchId={other}", null));

        Assert.Equal(2, updated.GetProperty("userBranchRoles").GetArrayLength());
        // The default roles are main's roles, in the order published.
        Assert.Equal(new[] { "admin", role }, defaults.EnumerateArray().Select(r => r.GetString()));
        Assert.Equal(staff.Id, Id(Assert.Single(byRole.GetProperty("items").EnumerateArray())));
        Assert.True(isDefault.GetBoolean());
        Assert.False(otherIsDefault.GetBoolean());
    }

    /// <summary>
    /// The response holds glabUserCount, adminPanelUserCount, syncedCount and failedCount.
    /// </summary>
    private async Task<JsonElement> SyncAsync() =>
        await AdminpanelApp.ValueAsync(await Client.PostAsync($"{Url}/compare-glab-users-count-in-glab-and-admin-panel", null));

    [Fact]
    public async Task The_GLAB_sync_sends_GLAB_the_users_it_lacks()
    {
        // Users from an earlier run of the program, which GLAB (the stand-in, in memory) lacks, are
        // copies of a new user here; one more than GLAB's excess makes the sync run.
        var staff = await CreateAsync(Client);
        var before = await SyncAsync();
        var glabUsers = before.GetProperty("glabUserCount").GetInt32() + before.GetProperty("syncedCount").GetInt32();
        // For example, with glabUserCount 10, syncedCount 2 and adminPanelUserCount 11, glabUsers
        // is 12 and missing is Math.Max(1, 12 - 11 + 1) = 2. Two copies raise the program's count
        // to 13, one more than GLAB's 12.
        var missing = Math.Max(1, glabUsers - before.GetProperty("adminPanelUserCount").GetInt32() + 1);
        for (var i = 0; i < missing; i++)
        {
            // Each copy repeats the staff user's row under a new Id, so every field but the Id is
            // the same.
            await TestDatabase.ExecuteAsync("CREATE TEMP TABLE copied AS SELECT * FROM \"GlabUsers\" WHERE \"Id\" = @id; UPDATE copied SET \"Id\" = @copy; " +
                "INSERT INTO \"GlabUsers\" SELECT * FROM copied", ("id", Guid.Parse(staff.Id)), ("copy", Guid.NewGuid()));
        }

        var synced = await SyncAsync();
        // A second sync straight after must find nothing left to send.
        var again = await SyncAsync();

        // At least missing users are sent, because rows from earlier runs can be sent as well.
        Assert.True(synced.GetProperty("syncedCount").GetInt32() >= missing);
        Assert.Equal(0, synced.GetProperty("failedCount").GetInt32());
        Assert.Equal(0, again.GetProperty("syncedCount").GetInt32());
    }

    [Fact]
    public async Task A_taken_email_or_user_name_or_a_missing_password_phone_number_or_email_is_refused()
    {
        var staff = await CreateAsync(Client);
        var other = await CreateAsync(Client);
        var s = Guid.NewGuid().ToString("N");

        // A new user with staff's email is refused, and the error message names that email.
        var takenEmail = await AdminpanelApp.ReadAsync(await Client.PostAsJsonAsync($"{Url}/glab-user", Body(s, email: staff.Email)));
        // Updating other with staff's suffix gives it staff's user name while keeping other's own
        // email, and this returns 403.
        var takenUserName = await UpdateAsync(other, Body(staff.Suffix, email: other.Email));
        var noPassword = await Client.PostAsJsonAsync($"{Url}/glab-user", Body(s, password: null));
        var noPhoneNumber = await Client.PostAsJsonAsync($"{Url}/glab-user", Body(s, phoneNumber: ""));
        // An empty email on update is refused with 400, just as an empty phone number is on
        // create.
        var noEmail = await UpdateAsync(other, Body(other.Suffix, email: ""));

        Assert.Contains(staff.Email, takenEmail.GetProperty("errors")[0].GetProperty("message").GetString());
        Assert.Equal(HttpStatusCode.Forbidden, takenUserName.StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, noPassword.StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, noPhoneNumber.StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, noEmail.StatusCode);
        // None of the refused creates with suffix s may leave a login user behind.
        Assert.Equal(0, (await OrganizationTests.UsersAsync(Client, new { userName = "staff" + s })).GetProperty("totalCount").GetInt64());
    }
}
