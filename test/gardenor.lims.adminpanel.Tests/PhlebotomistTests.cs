/*
 * Tests the phlebotomist endpoints over HTTP: create and read, bulk create, list filters, the
 * select and autocomplete lists, the user id list, delete and validation messages. Each
 * phlebotomist links to a user id, which here is a fresh Guid and not a created user; tests filter
 * and compare on it. Names carry a Guid suffix, so name and user filters match only this test's
 * rows.
 */
using System.Net;
using System.Net.Http.Json;
using Xunit;

namespace gardenor.lims.adminpanel.Tests;

[Collection(AppCollection.Name)]
public class PhlebotomistTests
{
    private const string Url = "/api/app/phlebotomist";
    private readonly HttpClient Client;

    public PhlebotomistTests(AdminpanelApp app)
    {
        Client = app.Client;
    }

    /// <summary>
    /// Returns the id read back with the name and user id that were sent, for later comparison.
    /// </summary>
    private async Task<(string Id, string Name, Guid UserId)> CreateAsync(string name = "Phlebotomist")
    {
        name += Guid.NewGuid().ToString("N");
        var userId = Guid.NewGuid();
        var value = await AdminpanelApp.ValueAsync(await Client.PostAsJsonAsync(Url, new { name, userId }));
        return (value.GetProperty("id").GetString()!, name, userId);
    }

    [Fact]
    public async Task Create_then_get_returns_the_phlebotomist()
    {
        var phlebotomist = await CreateAsync();

        var value = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/{phlebotomist.Id}"));

        Assert.Equal(phlebotomist.Name, value.GetProperty("name").GetString());
        Assert.Equal(phlebotomist.UserId, value.GetProperty("userId").GetGuid());
    }

    [Fact]
    public async Task Create_many_adds_every_phlebotomist()
    {
        var prefix = "Many" + Guid.NewGuid().ToString("N");
        // Materialised with ToList so the same pairs are posted and later compared in order.
        var input = new[] { "a", "b" }.Select(letter => new { name = prefix + letter, userId = Guid.NewGuid() }).ToList();

        // The bulk create is read with ReadAsync because its body reports isSuccess.
        var created = await AdminpanelApp.ReadAsync(await Client.PostAsJsonAsync($"{Url}/many", input));
        // Ascending name order gives a then b, the input order, so the sequence comparison pairs
        // each name with its user id.
        var page = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}?Name={prefix}&Sorting=name"));

        Assert.True(created.GetProperty("isSuccess").GetBoolean());
        Assert.Equal(input.Select(i => (i.name, i.userId)),
            page.GetProperty("items").EnumerateArray().Select(i => (i.GetProperty("name").GetString(), i.GetProperty("userId").GetGuid())));
    }

    [Fact]
    public async Task Get_list_filters_by_name_and_user_sorts_and_pages()
    {
        var prefix = "List" + Guid.NewGuid().ToString("N");
        foreach (var letter in new[] { "b", "a", "c" })
        {
            await AdminpanelApp.ValueAsync(await Client.PostAsJsonAsync(Url, new { name = prefix + letter, userId = Guid.NewGuid() }));
        }
        // This row has a different name prefix, so it stays out of the page; its fresh user id
        // makes the UserId filter match it alone.
        var other = await CreateAsync();

        var page = await AdminpanelApp.ValueAsync(
            await Client.GetAsync($"{Url}?Name={prefix}&Sorting=name%20desc&SkipCount=1&MaxResultCount=1"));
        var byUser = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}?UserId={other.UserId}"));

        Assert.Equal(3, page.GetProperty("totalCount").GetInt64());
        Assert.Equal(prefix + "b", Assert.Single(page.GetProperty("items").EnumerateArray()).GetProperty("name").GetString());
        Assert.Equal(other.Id, Assert.Single(byUser.GetProperty("items").EnumerateArray()).GetProperty("id").GetString());
    }

    [Fact]
    public async Task Select_list_holds_id_and_name()
    {
        var phlebotomist = await CreateAsync();

        var options = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/phlebotomist-select-two-list"));

        Assert.Contains(options.EnumerateArray(), o => o.GetProperty("id").GetString() == phlebotomist.Id && o.GetProperty("text").GetString() == phlebotomist.Name);
    }

    [Fact]
    public async Task Auto_complete_ignores_case_and_surrounding_spaces()
    {
        var phlebotomist = await CreateAsync("AutoComplete");

        // This area's route is "phlebotomist-for-auto-complete", not the names-for form used by
        // the shared lookup tests.
        var value = await AdminpanelApp.ValueAsync(
            await Client.GetAsync($"{Url}/phlebotomist-for-auto-complete?term=%20{phlebotomist.Name.ToUpperInvariant()}%20"));

        var option = Assert.Single(value.GetProperty("results").EnumerateArray());
        Assert.Equal(phlebotomist.Id, option.GetProperty("id").GetString());
        Assert.Equal(1, value.GetProperty("totalCount").GetInt32());
    }

    [Fact]
    public async Task User_id_list_holds_the_linked_users()
    {
        var phlebotomist = await CreateAsync();

        var userIds = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/phlebotomist-user-id-list"));

        // The user id list is unfiltered and holds other tests' users, hence Contains.
        Assert.Contains(userIds.EnumerateArray(), u => u.GetGuid() == phlebotomist.UserId);
    }

    [Fact]
    public async Task Delete_removes_the_phlebotomist_and_a_later_get_is_not_found()
    {
        var phlebotomist = await CreateAsync();

        // The response is kept raw since a 204 has no value to read.
        var deleted = await Client.DeleteAsync($"{Url}/{phlebotomist.Id}");
        var get = await Client.GetAsync($"{Url}/{phlebotomist.Id}");

        Assert.Equal(HttpStatusCode.NoContent, deleted.StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, get.StatusCode);
    }

    [Fact]
    public async Task Empty_name_and_user_are_refused_with_the_validator_messages()
    {
        // Guid.Empty is sent as the user id and is expected to count as missing.
        var response = await Client.PostAsJsonAsync(Url, new { name = "", userId = Guid.Empty });

        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        var errors = (await AdminpanelApp.ReadAsync(response)).GetProperty("error").GetProperty("validationErrors");
        // The messages are compared in order: name first, then user id.
        Assert.Equal(new[] { "Name is required for Phlebotomist.", "UserId is required for Phlebotomist." },
            errors.EnumerateArray().Select(e => e.GetProperty("message").GetString()));
    }
}
