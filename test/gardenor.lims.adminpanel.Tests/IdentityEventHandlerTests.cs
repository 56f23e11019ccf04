/*
 * Publishes identity user and role events to the queue and polls until their effects appear.
 * Updated and deleted user events change the organization that is linked to that login user, which
 * is read back over HTTP. Created, deleted and renamed role events change the
 * "ChangesOnOtherRolePermissions" extra property, read straight from the AbpRoles table. Event
 * names are the event type's full name, with ".Updated" or ".Deleted" appended for entity changes.
 */
using System.Net.Http.Json;
using System.Text.Json;
using Xunit;

namespace gardenor.lims.adminpanel.Tests;

/// <summary>
/// The identity server's user and role events, sent through RabbitMQ to the program.
/// </summary>
[Collection(AppCollection.Name)]
public class IdentityEventHandlerTests
{
    private const string UserEto = "gardenor.lims.EtoEventArgs.GardenorUserEto";

    private const string RoleEto = "Volo.Abp.Identity.IdentityRoleEto";

    private readonly HttpClient Client;

    public IdentityEventHandlerTests(AdminpanelApp app)
    {
        Client = app.Client;
    }

    /// <summary>
    /// The login user is wrapped in "entity" and carries the organization's UserId, which is how
    /// the handler finds the organization.
    /// </summary>
    private static object User(OrganizationTests.Organization organization, string email, string phoneNumber, string userName) => new
    {
        entity = new { id = organization.UserId, tenantId = (Guid?)null, email, phoneNumber, userName, isActive = true },
    };

    // Handlers run as messages arrive: the condition is checked until it holds, for up to ten seconds.
    private static async Task EventuallyAsync(Func<Task<bool>> condition)
    {
        // Up to 100 checks run 100 ms apart. The condition is then checked once more inside
        // Assert.True, so a change that lands just after the last poll still passes.
        for (var attempt = 0; attempt < 100 && !await condition(); attempt++)
        {
            await Task.Delay(100);
        }

        Assert.True(await condition());
    }

    private async Task<JsonElement> GetOrganizationAsync(string id) =>
        await AdminpanelApp.ValueAsync(await Client.GetAsync($"{OrganizationTests.Url}/{id}"));

    [Fact]
    public async Task An_update_of_a_login_user_reaches_its_organization()
    {
        var organization = await OrganizationTests.CreateAsync(Client);
        var email = $"changed{organization.Suffix}@example.com";

        await EventQueue.PublishAsync(UserEto + ".Updated", User(organization, email, "0700000000", "changed" + organization.Suffix));

        await EventuallyAsync(async () => (await GetOrganizationAsync(organization.Id)).GetProperty("email").GetString() == email);
        var value = await GetOrganizationAsync(organization.Id);
        Assert.Equal("0700000000", value.GetProperty("phoneNumber").GetString());
        Assert.Equal("changed" + organization.Suffix, value.GetProperty("loginUserName").GetString());
        // The organization's own name and portal access must remain as they were; only the login
        // fields change.
        Assert.Equal(organization.Name, value.GetProperty("name").GetString());
        Assert.True(value.GetProperty("accessPortal").GetBoolean());
    }

    [Fact]
    public async Task A_deleted_login_user_is_unlinked_from_its_organization()
    {
        var organization = await OrganizationTests.CreateAsync(Client);

        await EventQueue.PublishAsync(UserEto + ".Deleted", User(organization, organization.Email, organization.PhoneNumber, organization.LoginUserName));

        await EventuallyAsync(async () => (await GetOrganizationAsync(organization.Id)).GetProperty("userId").ValueKind == JsonValueKind.Null);
    }

    // "ChangesOnOtherRolePermissions" of a role, which no endpoint serves.
    private static async Task<string?> ChangesOnOtherRolePermissionsAsync(string roleId)
    {
        var rows = await TestDatabase.QueryAsync("SELECT \"ExtraProperties\" FROM \"AbpRoles\" WHERE \"Id\" = @id", ("id", Guid.Parse(roleId)));
        // Single throws unless exactly one role row matches. A missing property returns null, and
        // GetString throws if the value is not a string.
        var properties = JsonDocument.Parse((string)rows.Single()["ExtraProperties"]).RootElement;
        return properties.TryGetProperty("ChangesOnOtherRolePermissions", out var value) ? value.GetString() : null;
    }

    // A new role; the program's own role created event reaches the handler through RabbitMQ.
    private async Task<(string Id, string Name)> CreateRoleAsync(string? name = null)
    {
        name ??= "Role" + Guid.NewGuid().ToString("N");
        var role = await AdminpanelApp.ReadAsync(await Client.PostAsJsonAsync("/api/app/identity-role", new { name }));
        return (role.GetProperty("id").GetString()!, name);
    }

    private async Task<string> AdminRoleIdAsync()
    {
        var roles = await AdminpanelApp.ReadAsync(await Client.GetAsync("/api/app/identity-role?Filter=admin&MaxResultCount=1000"));
        // With no match, FirstOrDefault gives a default JsonElement whose ValueKind is Undefined,
        // so the check separates found from not found, and an admin role is created if none
        // exists.
        var admin = roles.GetProperty("items").EnumerateArray().FirstOrDefault(r => r.GetProperty("name").GetString() == "admin");
        return admin.ValueKind == JsonValueKind.Object ? admin.GetProperty("id").GetString()! : (await CreateRoleAsync("admin")).Id;
    }

    [Fact]
    public async Task A_created_role_joins_its_own_and_the_admin_list_and_a_deleted_one_leaves_them()
    {
        var adminId = await AdminRoleIdAsync();
        var role = await CreateRoleAsync();

        // The new role's own list holds just its name, and the admin list, split on commas, must
        // contain it.
        await EventuallyAsync(async () => await ChangesOnOtherRolePermissionsAsync(role.Id) == role.Name);
        Assert.Contains(role.Name, (await ChangesOnOtherRolePermissionsAsync(adminId))!.Split(','));

        await EventQueue.PublishAsync(RoleEto + ".Deleted", new { entity = new { id = role.Id, tenantId = (Guid?)null, name = role.Name } });

        // After the delete event, the role's own list is empty and its name has left the admin
        // list.
        await EventuallyAsync(async () => await ChangesOnOtherRolePermissionsAsync(role.Id) == "");
        Assert.DoesNotContain(role.Name, (await ChangesOnOtherRolePermissionsAsync(adminId))!.Split(','));
    }

    [Fact]
    public async Task A_renamed_role_is_renamed_in_the_lists()
    {
        var role = await CreateRoleAsync();
        // A role whose name holds the renamed one keeps its list.
        var longer = await CreateRoleAsync(role.Name + "Senior");
        await EventuallyAsync(async () => await ChangesOnOtherRolePermissionsAsync(role.Id) == role.Name);
        await EventuallyAsync(async () => await ChangesOnOtherRolePermissionsAsync(longer.Id) == longer.Name);

        await EventQueue.PublishAsync("Volo.Abp.Identity.IdentityRoleNameChangedEto",
            new { tenantId = (Guid?)null, name = "Renamed" + role.Name, oldName = role.Name });

        await EventuallyAsync(async () => await ChangesOnOtherRolePermissionsAsync(role.Id) == "Renamed" + role.Name);
        // The rename matches whole names: with old name "RoleX", the list holding "RoleXSenior"
        // stays "RoleXSenior" rather than becoming "RenamedRoleXSenior".
        Assert.Equal(longer.Name, await ChangesOnOtherRolePermissionsAsync(longer.Id));
    }
}
