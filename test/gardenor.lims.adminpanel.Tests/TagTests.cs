using System.Net;
using System.Net.Http.Json;
using Xunit;

namespace gardenor.lims.adminpanel.Tests;

[Collection(AppCollection.Name)]
public class TagTests
{
    private const string Url = "/api/app/tag";
    private readonly HttpClient Client;

    public TagTests(AdminpanelApp app)
    {
        Client = app.Client;
    }

    private async Task<(string Id, string Name)> CreateAsync(string prefix = "Tag")
    {
        var name = prefix + Guid.NewGuid().ToString("N");
        var value = await AdminpanelApp.ValueAsync(await Client.PostAsJsonAsync(Url, new { name }));
        return (value.GetProperty("id").GetString()!, name);
    }

    [Fact]
    public async Task Create_then_get_returns_the_tag()
    {
        var tag = await CreateAsync();

        var value = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/{tag.Id}"));

        Assert.Equal(tag.Name, value.GetProperty("name").GetString());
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
            await Client.GetAsync($"{Url}?Name={prefix}&Sorting=name&SkipCount=2&MaxResultCount=5"));

        Assert.Equal(3, page.GetProperty("totalCount").GetInt64());
        Assert.Equal(prefix + "c", Assert.Single(page.GetProperty("items").EnumerateArray()).GetProperty("name").GetString());
    }

    [Fact]
    public async Task Select_list_holds_id_and_name()
    {
        var tag = await CreateAsync();

        var options = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/tags-select-two-list"));

        Assert.Contains(options.EnumerateArray(), o => o.GetProperty("id").GetString() == tag.Id && o.GetProperty("text").GetString() == tag.Name);
    }

    [Fact]
    public async Task Update_renames_and_delete_removes()
    {
        var tag = await CreateAsync();

        var renamed = await AdminpanelApp.ValueAsync(await Client.PutAsJsonAsync($"{Url}/{tag.Id}", new { name = "Renamed" + tag.Name }));
        var deleted = await Client.DeleteAsync($"{Url}/{tag.Id}");

        Assert.Equal("Renamed" + tag.Name, renamed.GetProperty("name").GetString());
        Assert.Equal(HttpStatusCode.NoContent, deleted.StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await Client.GetAsync($"{Url}/{tag.Id}")).StatusCode);
    }

    [Fact]
    public async Task A_duplicate_or_empty_name_is_refused()
    {
        var tag = await CreateAsync();

        var duplicate = await AdminpanelApp.ReadAsync(await Client.PostAsJsonAsync(Url, new { name = tag.Name }));
        var empty = await Client.PostAsJsonAsync(Url, new { name = "" });
        var emptyUpdate = await Client.PutAsJsonAsync($"{Url}/{tag.Id}", new { name = "" });

        Assert.True(duplicate.GetProperty("isFailed").GetBoolean());
        Assert.Equal(HttpStatusCode.BadRequest, empty.StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, emptyUpdate.StatusCode);
    }

    [Fact]
    public async Task Creating_updating_and_deleting_a_tag_publish_its_entity_events()
    {
        const string eto = "gardenor.lims.adminpanel.Tag.TagEto";
        await using var created = await EventQueue.BindAsync(eto + ".Created");
        await using var updated = await EventQueue.BindAsync(eto + ".Updated");
        await using var deleted = await EventQueue.BindAsync(eto + ".Deleted");

        var tag = await CreateAsync();
        await Client.PutAsJsonAsync($"{Url}/{tag.Id}", new { name = "Renamed" + tag.Name });
        await Client.DeleteAsync($"{Url}/{tag.Id}");

        bool IsTag(System.Text.Json.JsonElement e) => e.GetProperty("entity").GetProperty("id").GetString() == tag.Id;
        Assert.Equal(tag.Name, (await created.NextAsync(IsTag)).GetProperty("entity").GetProperty("name").GetString());
        Assert.Equal(1, (await updated.NextAsync(IsTag)).GetProperty("entity").GetProperty("entityVersion").GetInt32());
        await deleted.NextAsync(IsTag);
    }
}
