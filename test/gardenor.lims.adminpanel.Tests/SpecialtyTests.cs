using System.Net;
using System.Net.Http.Json;
using Xunit;

namespace gardenor.lims.adminpanel.Tests;

[Collection(AppCollection.Name)]
public class SpecialtyTests
{
    private const string Url = "/api/app/specialty";
    private readonly HttpClient Client;

    public SpecialtyTests(AdminpanelApp app)
    {
        Client = app.Client;
    }

    private async Task<(string Id, string Name)> CreateAsync()
    {
        var name = "Specialty" + Guid.NewGuid().ToString("N");
        var value = await AdminpanelApp.ValueAsync(await Client.PostAsJsonAsync(Url, new { name }));
        return (value.GetProperty("id").GetString()!, name);
    }

    [Fact]
    public async Task Create_then_get_returns_the_specialty()
    {
        var specialty = await CreateAsync();

        var value = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/{specialty.Id}"));

        Assert.Equal(specialty.Name, value.GetProperty("name").GetString());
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
        var specialty = await CreateAsync();

        var options = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/specialties-select-two-list"));

        Assert.Contains(options.EnumerateArray(), o => o.GetProperty("id").GetString() == specialty.Id && o.GetProperty("text").GetString() == specialty.Name);
    }

    [Fact]
    public async Task Update_renames_the_specialty()
    {
        var specialty = await CreateAsync();

        await AdminpanelApp.ValueAsync(await Client.PutAsJsonAsync($"{Url}/{specialty.Id}", new { name = "Renamed" + specialty.Name }));
        var value = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/{specialty.Id}"));

        Assert.Equal("Renamed" + specialty.Name, value.GetProperty("name").GetString());
    }

    [Fact]
    public async Task Delete_removes_the_specialty_and_a_later_get_is_not_found()
    {
        var specialty = await CreateAsync();

        var deleted = await Client.DeleteAsync($"{Url}/{specialty.Id}");
        var get = await Client.GetAsync($"{Url}/{specialty.Id}");

        Assert.Equal(HttpStatusCode.NoContent, deleted.StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, get.StatusCode);
    }

    [Fact]
    public async Task Empty_name_is_refused_with_the_validator_message()
    {
        var create = await Client.PostAsJsonAsync(Url, new { name = "" });
        var specialty = await CreateAsync();
        var update = await Client.PutAsJsonAsync($"{Url}/{specialty.Id}", new { name = "" });

        foreach (var response in new[] { create, update })
        {
            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
            var error = (await AdminpanelApp.ReadAsync(response)).GetProperty("error");
            // The validators pass the label with a leading space.
            Assert.Equal("Name is required for  Specialty.", error.GetProperty("validationErrors")[0].GetProperty("message").GetString());
        }
    }
}
