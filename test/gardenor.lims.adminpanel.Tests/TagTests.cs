/*
 * Adds tag-specific checks to the shared named-lookup tests: duplicate names and empty names are
 * refused, and create, update and delete each publish their entity event.
 */
using System.Net;
using System.Net.Http.Json;
using Xunit;

namespace gardenor.lims.adminpanel.Tests;

public class TagTests : NamedLookupTests
{
    public TagTests(AdminpanelApp app) : base(app)
    {
    }

    protected override string Url => "/api/app/tag";

    protected override string SelectListAction => "tags-select-two-list";

    [Fact]
    public async Task A_duplicate_or_empty_name_is_refused()
    {
        var tag = await CreateAsync();

        // A duplicate is refused with a failed result in the body, which is read directly, while
        // an empty name gets a 400 response.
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
        // All three listeners are bound before the first request, so each event can be awaited
        // after the calls finish.
        await using var created = await EventQueue.BindAsync(eto + ".Created");
        await using var updated = await EventQueue.BindAsync(eto + ".Updated");
        await using var deleted = await EventQueue.BindAsync(eto + ".Deleted");

        var tag = await CreateAsync();
        await Client.PutAsJsonAsync($"{Url}/{tag.Id}", new { name = "Renamed" + tag.Name });
        await Client.DeleteAsync($"{Url}/{tag.Id}");

        // Events from other tests may arrive on the same queues, so each wait filters on this
        // tag's id.
        bool IsTag(System.Text.Json.JsonElement e) => e.GetProperty("entity").GetProperty("id").GetString() == tag.Id;
        Assert.Equal(tag.Name, (await created.NextAsync(IsTag)).GetProperty("entity").GetProperty("name").GetString());
        // A single update after creation is expected to bring the entity version to 1.
        Assert.Equal(1, (await updated.NextAsync(IsTag)).GetProperty("entity").GetProperty("entityVersion").GetInt32());
        await deleted.NextAsync(IsTag);
    }
}
