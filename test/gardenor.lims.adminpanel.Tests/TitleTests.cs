using System.Net;
using System.Net.Http.Json;
using Xunit;

namespace gardenor.lims.adminpanel.Tests;

[Collection(AppCollection.Name)]
public class TitleTests
{
    private const string Url = "/api/app/title";
    private readonly HttpClient Client;

    public TitleTests(AdminpanelApp app)
    {
        Client = app.Client;
    }

    private async Task<(string Id, string Name, string Code)> CreateAsync(string name = "Title")
    {
        var code = Guid.NewGuid().ToString("N");
        var value = await AdminpanelApp.ValueAsync(await Client.PostAsJsonAsync(Url, new { name = name + code, code }));
        return (value.GetProperty("id").GetString()!, name + code, code);
    }

    [Fact]
    public async Task Create_then_get_returns_the_title()
    {
        var title = await CreateAsync();

        var value = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/{title.Id}"));

        Assert.Equal(title.Name, value.GetProperty("name").GetString());
        Assert.Equal(title.Code, value.GetProperty("code").GetString());
    }

    [Fact]
    public async Task Get_by_code_finds_the_title_and_fails_for_an_unknown_code()
    {
        var title = await CreateAsync();

        var value = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/by-code?code={title.Code}"));
        var unknown = await AdminpanelApp.ReadAsync(await Client.GetAsync($"{Url}/by-code?code=none-{title.Code}"));

        Assert.Equal(title.Id, value.GetProperty("id").GetString());
        Assert.True(unknown.GetProperty("isFailed").GetBoolean());
        Assert.Equal("Title not found", unknown.GetProperty("errors")[0].GetProperty("message").GetString());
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
        var title = await CreateAsync();

        var options = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/titles-select-two-list"));

        Assert.Contains(options.EnumerateArray(), o => o.GetProperty("id").GetString() == title.Id && o.GetProperty("text").GetString() == title.Name);
    }

    [Fact]
    public async Task Update_renames_and_keeps_the_code()
    {
        var title = await CreateAsync();

        await AdminpanelApp.ValueAsync(await Client.PutAsJsonAsync($"{Url}/{title.Id}", new { name = "Renamed" + title.Code }));
        var value = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/{title.Id}"));

        Assert.Equal("Renamed" + title.Code, value.GetProperty("name").GetString());
        Assert.Equal(title.Code, value.GetProperty("code").GetString());
    }

    [Fact]
    public async Task Delete_removes_the_title_and_a_later_get_is_not_found()
    {
        var title = await CreateAsync();

        var deleted = await Client.DeleteAsync($"{Url}/{title.Id}");
        var get = await Client.GetAsync($"{Url}/{title.Id}");

        Assert.Equal(HttpStatusCode.NoContent, deleted.StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, get.StatusCode);
    }

    [Fact]
    public async Task Empty_name_is_refused_with_the_validator_message()
    {
        var create = await Client.PostAsJsonAsync(Url, new { name = "", code = "x" });
        var title = await CreateAsync();
        var update = await Client.PutAsJsonAsync($"{Url}/{title.Id}", new { name = "" });

        foreach (var response in new[] { create, update })
        {
            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
            var error = (await AdminpanelApp.ReadAsync(response)).GetProperty("error");
            Assert.Equal("Name is required for Title.", error.GetProperty("validationErrors")[0].GetProperty("message").GetString());
        }
    }

    [Fact]
    public async Task A_second_title_with_the_same_code_is_refused()
    {
        var title = await CreateAsync();

        var second = await AdminpanelApp.ReadAsync(await Client.PostAsJsonAsync(Url, new { name = "Other", code = title.Code }));

        Assert.True(second.GetProperty("isFailed").GetBoolean());
        Assert.Equal($"Title with Code: {title.Code} already exists.", second.GetProperty("errors")[0].GetProperty("message").GetString());
    }

    [Fact]
    public async Task A_page_larger_than_the_maximum_is_refused()
    {
        var response = await Client.GetAsync($"{Url}?MaxResultCount=1001");

        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
    }
}
