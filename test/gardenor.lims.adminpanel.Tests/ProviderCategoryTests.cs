using System.Net;
using System.Net.Http.Json;
using Xunit;

namespace gardenor.lims.adminpanel.Tests;

[Collection(AppCollection.Name)]
public class ProviderCategoryTests
{
    private const string Url = "/api/app/provider-category";
    private readonly HttpClient Client;

    public ProviderCategoryTests(AdminpanelApp app)
    {
        Client = app.Client;
    }

    private async Task<(string Id, string Name)> CreateAsync(string name = "ProviderCategory")
    {
        name += Guid.NewGuid().ToString("N");
        var value = await AdminpanelApp.ValueAsync(await Client.PostAsJsonAsync(Url, new { name }));
        return (value.GetProperty("id").GetString()!, name);
    }

    [Fact]
    public async Task Create_then_get_returns_the_provider_category()
    {
        var providerCategory = await CreateAsync();

        var value = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/{providerCategory.Id}"));

        Assert.Equal(providerCategory.Name, value.GetProperty("name").GetString());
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
        var providerCategory = await CreateAsync();

        var options = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/provider-categories-select-two-list"));

        Assert.Contains(options.EnumerateArray(), o => o.GetProperty("id").GetString() == providerCategory.Id && o.GetProperty("text").GetString() == providerCategory.Name);
    }

    [Fact]
    public async Task Get_for_update_returns_the_name()
    {
        var providerCategory = await CreateAsync();

        var value = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/{providerCategory.Id}/provider-category-for-update"));

        Assert.Equal(providerCategory.Name, value.GetProperty("name").GetString());
    }

    [Fact]
    public async Task Auto_complete_ignores_case_and_surrounding_spaces()
    {
        var providerCategory = await CreateAsync("AutoComplete");

        var value = await AdminpanelApp.ValueAsync(
            await Client.GetAsync($"{Url}/provider-category-names-for-auto-complete?term=%20{providerCategory.Name.ToUpperInvariant()}%20"));

        var option = Assert.Single(value.GetProperty("results").EnumerateArray());
        Assert.Equal(providerCategory.Id, option.GetProperty("id").GetString());
        Assert.Equal(1, value.GetProperty("totalCount").GetInt32());
    }

    [Fact]
    public async Task Update_renames_the_provider_category()
    {
        var providerCategory = await CreateAsync();

        await AdminpanelApp.ValueAsync(await Client.PutAsJsonAsync($"{Url}/{providerCategory.Id}", new { name = "Renamed" + providerCategory.Name }));
        var value = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/{providerCategory.Id}"));

        Assert.Equal("Renamed" + providerCategory.Name, value.GetProperty("name").GetString());
    }

    [Fact]
    public async Task Delete_removes_the_provider_category_and_a_later_get_is_not_found()
    {
        var providerCategory = await CreateAsync();

        var deleted = await Client.DeleteAsync($"{Url}/{providerCategory.Id}");
        var get = await Client.GetAsync($"{Url}/{providerCategory.Id}");

        Assert.Equal(HttpStatusCode.NoContent, deleted.StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, get.StatusCode);
    }

    [Fact]
    public async Task Default_category_is_found_by_its_exact_name()
    {
        await AdminpanelApp.ValueAsync(await Client.PostAsJsonAsync(Url, new { name = "System Default Category" }));

        var value = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/default-provider-category"));

        Assert.Equal("System Default Category", value.GetProperty("name").GetString());
    }

    [Fact]
    public async Task Empty_name_is_refused_with_the_validator_message()
    {
        var create = await Client.PostAsJsonAsync(Url, new { name = "" });
        var providerCategory = await CreateAsync();
        var update = await Client.PutAsJsonAsync($"{Url}/{providerCategory.Id}", new { name = "" });

        foreach (var response in new[] { create, update })
        {
            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
            var error = (await AdminpanelApp.ReadAsync(response)).GetProperty("error");
            Assert.Equal("Name is required for Provider Category.", error.GetProperty("validationErrors")[0].GetProperty("message").GetString());
        }
    }
}
