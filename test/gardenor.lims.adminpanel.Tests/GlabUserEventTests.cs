/*
 * Sends user events to the program and checks the results over HTTP. ByCodeAsync passes
 * GlabUserTests.EventuallyAsync a read of the staff user by GLAB code, a condition, and a publish
 * of the event. Tests that start from an existing staff user create it with
 * GlabUserTests.CreateAsync, and then poll by id or by code. OrganizationTests.UsersAsync finds
 * the login user by userName, to check what the events did to it.
 */
using System.Text.Json;
using Xunit;

namespace gardenor.lims.adminpanel.Tests;

/// <summary>
/// GLAB's user events and the identity server's login event, sent through RabbitMQ to the program.
/// </summary>
[Collection(AppCollection.Name)]
public class GlabUserEventTests
{
    /// <summary>
    /// The routing-key prefix for user events. The login event in the last test is sent under a
    /// separate prefix.
    /// </summary>
    private const string Events = "shared.GlabUsers.";

    private readonly HttpClient Client;

    public GlabUserEventTests(AdminpanelApp app)
    {
        Client = app.Client;
    }

    private static object GlabUser(string code, string suffix, string name, string? email = null) => new
    {
        code, userName = "glab" + suffix, name, phoneNumber = (string?)null, password = OrganizationTests.Password,
        email = email ?? $"glab{suffix}@example.com", isActive = true, tenantName = "",
    };

    // The staff user with the GLAB code once done holds, sending the event until then.
    private async Task<JsonElement> ByCodeAsync(string code, Func<JsonElement, bool> done, string eventName, object eventData) =>
        (await GlabUserTests.EventuallyAsync(
            async () => await AdminpanelApp.ReadAsync(await Client.GetAsync($"{GlabUserTests.Url}/glab-user-by-glab-code?code={code}")),
            r => r.GetProperty("isSuccess").GetBoolean() && done(r.GetProperty("value")),
            () => EventQueue.PublishAsync(Events + eventName, eventData))).GetProperty("value");

    [Fact]
    public async Task A_created_GLAB_user_becomes_a_staff_user_with_a_login_user()
    {
        // The GLAB code and a GUID suffix. The suffix makes the userName and the default email
        // unique.
        var (code, suffix) = (GlabUserTests.NewCode(), Guid.NewGuid().ToString("N"));

        // The condition is always true, so any successful lookup by code ends the wait.
        var value = await ByCodeAsync(code, _ => true, "GlabUserCreatedEto", GlabUser(code, suffix, "Created"));

        Assert.Equal("glab" + suffix, value.GetProperty("userName").GetString());
        Assert.Equal("Created", value.GetProperty("givenName").GetString());
        // The event sent a null phoneNumber, yet the staff user is expected to have this fixed
        // number.
        Assert.Equal("01000000000", value.GetProperty("phoneNumber").GetString());
        // Exactly one login user must have this userName.
        Assert.Equal(1, (await OrganizationTests.UsersAsync(Client, new { userName = "glab" + suffix })).GetProperty("totalCount").GetInt64());
    }

    [Fact]
    public async Task An_updated_GLAB_user_updates_its_staff_user_or_creates_an_unknown_one()
    {
        // The staff user made by the helper supplies the code, suffix, ids and userName used
        // below.
        var staff = await GlabUserTests.CreateAsync(Client);
        var (unknownCode, suffix) = (GlabUserTests.NewCode(), Guid.NewGuid().ToString("N"));

        // Waits for the new given name. The update carries a null phone and no middle name, yet
        // the asserts expect "0700000000" and "Middle" on the staff user.
        var updated = await ByCodeAsync(staff.Code, v => v.GetProperty("givenName").GetString() == "Renamed",
            "GlabUserUpdatedEto", GlabUser(staff.Code, staff.Suffix, "Renamed"));
        // The code is unknown, and an update event for it is expected to create a staff user.
        var created = await ByCodeAsync(unknownCode, _ => true, "GlabUserUpdatedEto", GlabUser(unknownCode, suffix, "Unknown"));

        // The id is unchanged, so the existing staff user was updated and not replaced.
        Assert.Equal(staff.Id, GlabUserTests.Id(updated));
        Assert.Equal("glab" + staff.Suffix, updated.GetProperty("userName").GetString());
        Assert.Equal("0700000000", updated.GetProperty("phoneNumber").GetString());
        Assert.Equal("Middle", updated.GetProperty("middleName").GetString());
        Assert.Equal("Unknown", created.GetProperty("givenName").GetString());
    }

    [Fact]
    public async Task A_created_GLAB_user_without_an_email_gets_a_local_one()
    {
        var (code, suffix) = (GlabUserTests.NewCode(), Guid.NewGuid().ToString("N"));

        // An empty email is passed, which bypasses the example.com default.
        var value = await ByCodeAsync(code, _ => true, "GlabUserCreatedEto", GlabUser(code, suffix, "NoEmail", ""));
        var user = (await OrganizationTests.UsersAsync(Client, new { userName = "glab" + suffix })).GetProperty("items")[0];

        // The staff user and the login user must both get glab{suffix}@local.local.
        Assert.Equal(($"glab{suffix}@local.local", $"glab{suffix}@local.local"), (value.GetProperty("email").GetString(), user.GetProperty("email").GetString()));
    }

    [Fact]
    public async Task A_GLAB_update_keeps_the_login_users_middle_and_last_name()
    {
        var staff = await GlabUserTests.CreateAsync(Client);

        // Waits until the staff user's given name is "Bobby" before the login user is read.
        await ByCodeAsync(staff.Code, v => v.GetProperty("givenName").GetString() == "Bobby", "GlabUserUpdatedEto", GlabUser(staff.Code, staff.Suffix, "Bobby"));
        var user = (await OrganizationTests.UsersAsync(Client, new { userName = "glab" + staff.Suffix })).GetProperty("items")[0];

        // The login user's name is expected to be the new given name followed by "Middle", and the
        // surname "Last" must remain.
        Assert.Equal(("Bobby Middle", "Last"), (user.GetProperty("name").GetString(), user.GetProperty("surname").GetString()));
    }

    [Fact]
    public async Task A_GLAB_password_reset_resets_the_staff_users_password()
    {
        var staff = await GlabUserTests.CreateAsync(Client);
        // The hash is read before the reset, to compare with the hash afterwards.
        var hash = await GlabUserTests.PasswordHashAsync(staff.UserId);

        // The reset event names the user by userName. The staff user, read by id, is polled until
        // its password field holds the new value.
        var value = await GlabUserTests.EventuallyAsync(() => GlabUserTests.GetAsync(Client, staff.Id), v => v.GetProperty("password").GetString() == "3e4r5T%",
            () => EventQueue.PublishAsync(Events + "GlabUserResetPasswordEto", new { userName = staff.UserName, newPassword = "3e4r5T%", tenantName = "" }));

        Assert.Equal("3e4r5T%", value.GetProperty("password").GetString());
        // The stored hash for the login user must change.
        Assert.NotEqual(hash, await GlabUserTests.PasswordHashAsync(staff.UserId));
    }

    [Fact]
    public async Task A_login_stamps_the_last_login_date_of_the_staff_user()
    {
        var staff = await GlabUserTests.CreateAsync(Client);
        // A fixed login time, so the stored value can be compared exactly.
        var loginDate = new DateTime(2026, 1, 2, 3, 4, 5);

        // The login event uses the "shared.Users." prefix and carries the userId and a null
        // tenantId. The poll waits until lastLoginDate is no longer null.
        var value = await GlabUserTests.EventuallyAsync(() => GlabUserTests.GetAsync(Client, staff.Id),
            v => v.GetProperty("lastLoginDate").ValueKind != JsonValueKind.Null,
            () => EventQueue.PublishAsync("shared.Users.GardenorUserLoginEto", new { tenantId = (Guid?)null, userId = staff.UserId, loginDate }));

        // The stored date must equal the sent loginDate exactly.
        Assert.Equal(loginDate, value.GetProperty("lastLoginDate").GetDateTime());
    }
}
