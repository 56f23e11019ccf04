using System.Net;
using System.Net.Http.Json;
using Xunit;

namespace gardenor.lims.adminpanel.Tests;

[Collection(AppCollection.Name)]
public class NationalityTests
{
    private const string Url = "/api/app/nationality";
    private readonly HttpClient Client;

    public NationalityTests(AdminpanelApp app)
    {
        Client = app.Client;
    }

    private async Task<(string Id, string Name)> CreateAsync(string name = "Nationality")
    {
        name += Guid.NewGuid().ToString("N");
        var value = await AdminpanelApp.ValueAsync(await Client.PostAsJsonAsync(Url, new { name }));
        return (value.GetProperty("id").GetString()!, name);
    }

    [Fact]
    public async Task Create_then_get_returns_the_nationality()
    {
        var nationality = await CreateAsync();

        var value = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/{nationality.Id}"));

        Assert.Equal(nationality.Name, value.GetProperty("name").GetString());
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
        var nationality = await CreateAsync();

        var options = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/nationalities-select-two-list"));

        Assert.Contains(options.EnumerateArray(), o => o.GetProperty("id").GetString() == nationality.Id && o.GetProperty("text").GetString() == nationality.Name);
    }

    [Fact]
    public async Task Get_for_update_returns_the_name()
    {
        var nationality = await CreateAsync();

        var value = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/{nationality.Id}/nationality-for-update"));

        Assert.Equal(nationality.Name, value.GetProperty("name").GetString());
    }

    [Fact]
    public async Task Auto_complete_ignores_case_and_surrounding_spaces()
    {
        var nationality = await CreateAsync("AutoComplete");

        var value = await AdminpanelApp.ValueAsync(
            await Client.GetAsync($"{Url}/nationality-names-for-auto-complete?term=%20{nationality.Name.ToUpperInvariant()}%20"));

        var option = Assert.Single(value.GetProperty("results").EnumerateArray());
        Assert.Equal(nationality.Id, option.GetProperty("id").GetString());
        Assert.Equal(1, value.GetProperty("totalCount").GetInt32());
    }

    [Fact]
    public async Task Update_renames_the_nationality()
    {
        var nationality = await CreateAsync();

        await AdminpanelApp.ValueAsync(await Client.PutAsJsonAsync($"{Url}/{nationality.Id}", new { name = "Renamed" + nationality.Name }));
        var value = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/{nationality.Id}"));

        Assert.Equal("Renamed" + nationality.Name, value.GetProperty("name").GetString());
    }

    [Fact]
    public async Task Delete_removes_the_nationality_and_a_later_get_is_not_found()
    {
        var nationality = await CreateAsync();

        var deleted = await Client.DeleteAsync($"{Url}/{nationality.Id}");
        var get = await Client.GetAsync($"{Url}/{nationality.Id}");

        Assert.Equal(HttpStatusCode.NoContent, deleted.StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, get.StatusCode);
    }
}
