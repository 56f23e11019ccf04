/*
 * Checks the user list filters and the email lookup through the app's shared HTTP client. Each
 * case starts from a newly created organization, so its login user is the one record that every
 * query should find. The list test checks each filter, and checks that a role nobody has gives an
 * empty page. The lookup test checks that email matching ignores case and that an unknown email
 * gives a JSON null.
 */
using System.Net.Http.Json;
using System.Text.Json;
using Xunit;

namespace gardenor.lims.adminpanel.Tests;

/// <summary>
/// The login users that organizations get: the user list and the lookups.
/// </summary>
[Collection(AppCollection.Name)]
public class IdentityUserTests
{
    /// <summary>
    /// The lookup endpoints are called with POST and take the email in the query string, not in a
    /// body.
    /// </summary>
    private const string LookupUrl = "/api/app/gardenor-identity-user-lookup";

    private readonly HttpClient Client;

    public IdentityUserTests(AdminpanelApp app)
    {
        Client = app.Client;
    }

    [Fact]
    public async Task User_list_filters_by_phone_number_email_user_name_and_role()
    {
        var organization = await OrganizationTests.CreateAsync(Client);
        var organizationRoleId = await OrganizationTests.OrganizationRoleIdAsync(Client);

        // The stored email is upper-cased, so this match succeeds only if the email filter ignores
        // case.
        var byEmail = await OrganizationTests.UsersAsync(Client, new { email = organization.Email.ToUpperInvariant() });
        var byPhoneAndName = await OrganizationTests.UsersAsync(Client, new { phoneNumber = organization.PhoneNumber, userName = organization.LoginUserName });
        var inRole = await OrganizationTests.UsersAsync(Client, new { userName = organization.LoginUserName, roles = new[] { organizationRoleId } });
        // A random role id matches no role, so the total count must be zero even though the user
        // name matches.
        var inNoRole = await OrganizationTests.UsersAsync(Client, new { userName = organization.LoginUserName, roles = new[] { Guid.NewGuid().ToString() } });

        foreach (var page in new[] { byEmail, byPhoneAndName, inRole })
        {
            // Assert.Single fails unless exactly one user comes back, and that user's id must be
            // the organization's.
            Assert.Equal(organization.UserId, Assert.Single(page.GetProperty("items").EnumerateArray()).GetProperty("id").GetString());
        }

        Assert.Equal(0, inNoRole.GetProperty("totalCount").GetInt64());
    }

    [Fact]
    public async Task Lookup_by_email_ignores_case_and_finds_nobody_for_an_unknown_email()
    {
        var organization = await OrganizationTests.CreateAsync(Client);

        var found = await AdminpanelApp.ReadAsync(await Client.PostAsync($"{LookupUrl}/find-by-email?email={organization.Email.ToUpperInvariant()}", null));
        // The N-format Guid gives an address that no existing user is expected to have.
        var unknown = await AdminpanelApp.ReadAsync(await Client.PostAsync($"{LookupUrl}/find-by-email?email=nobody{Guid.NewGuid():N}@example.com", null));

        Assert.Equal(organization.UserId, found.GetProperty("id").GetString());
        Assert.Equal(organization.LoginUserName, found.GetProperty("userName").GetString());
        // An unknown email comes back as a JSON null body, not as an error status.
        Assert.Equal(JsonValueKind.Null, unknown.ValueKind);
    }
}
