using System.Net;
using System.Net.Http.Json;
using Xunit;

namespace gardenor.lims.adminpanel.Tests;

[Collection(AppCollection.Name)]
public class IdentityTypeTests
{
    private const string Url = "/api/app/identity-type";
    private readonly HttpClient Client;

    public IdentityTypeTests(AdminpanelApp app)
    {
        Client = app.Client;
    }

    private async Task<(string Id, string Name)> CreateAsync(string name = "IdentityType")
    {
        name += Guid.NewGuid().ToString("N");
        var value = await AdminpanelApp.ValueAsync(await Client.PostAsJsonAsync(Url, new { name }));
        return (value.GetProperty("id").GetString()!, name);
    }

    [Fact]
    public async Task Create_then_get_returns_the_identity_type()
    {
        var identityType = await CreateAsync();

        var value = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/{identityType.Id}"));

        Assert.Equal(identityType.Name, value.GetProperty("name").GetString());
    }

    [Fact]
    public async Task Get_list_filters_by_name_sorts_and_pages()
    {
        var prefix = "List" + Guid.NewGuid().ToString("N");
        foreach (var letter in new[] { "b", "a", "c" })
        {
            await AdminpanelApp.ValueAsync(await Client.PostAsJsonAsync(Url, new { name = prefix + letter }));
        }

        var page = await AdminpanelApp.ValueAsync(
            await Client.GetAsync($"{Url}?Name={prefix}&Sorting=name%20desc&SkipCount=1&MaxResultCount=1"));

        Assert.Equal(3, page.GetProperty("totalCount").GetInt64());
        Assert.Equal(prefix + "b", Assert.Single(page.GetProperty("items").EnumerateArray()).GetProperty("name").GetString());
    }

    [Fact]
    public async Task Select_list_holds_id_and_name()
    {
        var identityType = await CreateAsync();

        var options = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/identity-types-select-two-list"));

        Assert.Contains(options.EnumerateArray(), o => o.GetProperty("id").GetString() == identityType.Id && o.GetProperty("text").GetString() == identityType.Name);
    }

    [Fact]
    public async Task Get_for_update_returns_the_name()
    {
        var identityType = await CreateAsync();

        var value = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/{identityType.Id}/identity-type-for-update"));

        Assert.Equal(identityType.Name, value.GetProperty("name").GetString());
    }

    [Fact]
    public async Task Auto_complete_ignores_case_and_surrounding_spaces()
    {
        var identityType = await CreateAsync("AutoComplete");

        var value = await AdminpanelApp.ValueAsync(
            await Client.GetAsync($"{Url}/identity-type-names-for-auto-complete?term=%20{identityType.Name.ToUpperInvariant()}%20"));

        var option = Assert.Single(value.GetProperty("results").EnumerateArray());
        Assert.Equal(identityType.Id, option.GetProperty("id").GetString());
        Assert.Equal(1, value.GetProperty("totalCount").GetInt32());
    }

    [Fact]
    public async Task Update_renames_the_identity_type()
    {
        var identityType = await CreateAsync();

        await AdminpanelApp.ValueAsync(await Client.PutAsJsonAsync($"{Url}/{identityType.Id}", new { name = "Renamed" + identityType.Name }));
        var value = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/{identityType.Id}"));

        Assert.Equal("Renamed" + identityType.Name, value.GetProperty("name").GetString());
    }

    [Fact]
    public async Task Delete_removes_the_identity_type_and_a_later_get_is_not_found()
    {
        var identityType = await CreateAsync();

        var deleted = await Client.DeleteAsync($"{Url}/{identityType.Id}");
        var get = await Client.GetAsync($"{Url}/{identityType.Id}");

        Assert.Equal(HttpStatusCode.NoContent, deleted.StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, get.StatusCode);
    }
}
