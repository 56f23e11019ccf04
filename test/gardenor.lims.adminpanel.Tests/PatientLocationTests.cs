using System.Net;
using System.Net.Http.Json;
using Xunit;

namespace gardenor.lims.adminpanel.Tests;

[Collection(AppCollection.Name)]
public class PatientLocationTests
{
    private const string Url = "/api/app/patient-location";
    private readonly HttpClient Client;

    public PatientLocationTests(AdminpanelApp app)
    {
        Client = app.Client;
    }

    private async Task<(string Id, string Name)> CreateAsync(string name = "Location")
    {
        name += Guid.NewGuid().ToString("N");
        var value = await AdminpanelApp.ValueAsync(await Client.PostAsJsonAsync(Url, new { name }));
        return (value.GetProperty("id").GetString()!, name);
    }

    [Fact]
    public async Task Create_then_get_returns_the_location()
    {
        var location = await CreateAsync();

        var value = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/{location.Id}"));

        Assert.Equal(location.Name, value.GetProperty("name").GetString());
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
        var location = await CreateAsync();

        var options = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/patient-locations-select-two-list"));

        Assert.Contains(options.EnumerateArray(), o => o.GetProperty("id").GetString() == location.Id && o.GetProperty("text").GetString() == location.Name);
    }

    [Fact]
    public async Task Get_for_update_returns_the_name()
    {
        var location = await CreateAsync();

        var value = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/{location.Id}/patient-location-for-update"));

        Assert.Equal(location.Name, value.GetProperty("name").GetString());
    }

    [Fact]
    public async Task Auto_complete_ignores_case_and_surrounding_spaces()
    {
        var location = await CreateAsync("AutoComplete");

        var value = await AdminpanelApp.ValueAsync(
            await Client.GetAsync($"{Url}/patient-location-names-for-auto-complete?term=%20{location.Name.ToUpperInvariant()}%20"));

        var option = Assert.Single(value.GetProperty("results").EnumerateArray());
        Assert.Equal(location.Id, option.GetProperty("id").GetString());
        Assert.Equal(1, value.GetProperty("totalCount").GetInt32());
    }

    [Fact]
    public async Task Update_renames_the_location()
    {
        var location = await CreateAsync();

        await AdminpanelApp.ValueAsync(await Client.PutAsJsonAsync($"{Url}/{location.Id}", new { name = "Renamed" + location.Name }));
        var value = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/{location.Id}"));

        Assert.Equal("Renamed" + location.Name, value.GetProperty("name").GetString());
    }

    [Fact]
    public async Task Delete_removes_the_location_and_a_later_get_is_not_found()
    {
        var location = await CreateAsync();

        var deleted = await Client.DeleteAsync($"{Url}/{location.Id}");
        var get = await Client.GetAsync($"{Url}/{location.Id}");

        Assert.Equal(HttpStatusCode.NoContent, deleted.StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, get.StatusCode);
    }
}
