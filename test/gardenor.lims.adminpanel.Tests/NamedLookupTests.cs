/*
 * Abstract xUnit base classes run one shared set of HTTP checks against any lookup area. A
 * subclass supplies only the route pieces (Url, SelectListAction and, for the autocomplete
 * variant, Entity) and may reshape the create body. All tests in the collection share one
 * HttpClient from the AdminpanelApp fixture, so the database is shared as well. Each test
 * therefore makes its own rows with Guid-suffixed names, and either filters by that name or uses
 * Contains rather than Single on unfiltered lists.
 */
using System.Net;
using System.Net.Http.Json;
using Xunit;

namespace gardenor.lims.adminpanel.Tests;

/// <summary>
/// The jobs that every named lookup list has: create and read, list with name filter, sorting and
/// paging, the select list, rename and delete. Each area's test class runs them on its own routes.
/// </summary>
[Collection(AppCollection.Name)]
public abstract class NamedLookupTests
{
    /// <summary>
    /// Taken from the collection's shared fixture, so every test class in the collection talks to
    /// the same app and database.
    /// </summary>
    protected readonly HttpClient Client;

    protected NamedLookupTests(AdminpanelApp app)
    {
        Client = app.Client;
    }

    // "/api/app/<area>"
    protected abstract string Url { get; }

    // The select list's action segment, e.g. "tags-select-two-list".
    protected abstract string SelectListAction { get; }

    /// <summary>
    /// The default body sends only the name; an area that needs more fields can override this, and
    /// every create in these tests goes through it.
    /// </summary>
    protected virtual object CreateBody(string name) => new { name };

    /// <summary>
    /// The name is the prefix plus the 32 hex digits of a new Guid, e.g. "Lookup" and 32
    /// characters, so no other test makes the same name; the returned name is the one sent, not one
    /// read back.
    /// </summary>
    protected async Task<(string Id, string Name)> CreateAsync(string prefix = "Lookup")
    {
        var name = prefix + Guid.NewGuid().ToString("N");
        var value = await AdminpanelApp.ValueAsync(await Client.PostAsJsonAsync(Url, CreateBody(name)));
        return (value.GetProperty("id").GetString()!, name);
    }

    [Fact]
    public async Task Create_then_get_returns_it()
    {
        var created = await CreateAsync();

        var value = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/{created.Id}"));

        Assert.Equal(created.Name, value.GetProperty("name").GetString());
    }

    [Fact]
    public async Task Get_list_filters_by_name_sorts_and_pages()
    {
        // The shared prefix lets the Name filter isolate exactly these three rows from everything
        // else in the database.
        var prefix = "List" + Guid.NewGuid().ToString("N");
        // The rows are created out of order ("b", "a", "c"), so the result depends on the sort and
        // not on insertion order.
        foreach (var letter in new[] { "b", "a", "c" })
        {
            await AdminpanelApp.ValueAsync(await Client.PostAsJsonAsync(Url, CreateBody(prefix + letter)));
        }

        // Sorted by name descending, the three rows come as c, b, a; skipping 1 and taking 1
        // leaves b, while totalCount still counts all three filtered rows.
        var page = await AdminpanelApp.ValueAsync(
            await Client.GetAsync($"{Url}?Name={prefix}&Sorting=name%20desc&SkipCount=1&MaxResultCount=1"));

        Assert.Equal(3, page.GetProperty("totalCount").GetInt64());
        Assert.Equal(prefix + "b", Assert.Single(page.GetProperty("items").EnumerateArray()).GetProperty("name").GetString());
    }

    [Fact]
    public async Task Select_list_holds_id_and_name()
    {
        var created = await CreateAsync();

        // The select list is unfiltered and holds rows from other tests, hence Contains rather
        // than Single.
        var options = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/{SelectListAction}"));

        Assert.Contains(options.EnumerateArray(), o => o.GetProperty("id").GetString() == created.Id && o.GetProperty("text").GetString() == created.Name);
    }

    [Fact]
    public async Task Update_renames_it()
    {
        var created = await CreateAsync();

        // The PUT body is built inline, so it carries only the name even when CreateBody is
        // overridden.
        await AdminpanelApp.ValueAsync(await Client.PutAsJsonAsync($"{Url}/{created.Id}", new { name = "Renamed" + created.Name }));
        var value = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/{created.Id}"));

        Assert.Equal("Renamed" + created.Name, value.GetProperty("name").GetString());
    }

    [Fact]
    public async Task Delete_removes_it_and_a_later_get_is_not_found()
    {
        var created = await CreateAsync();

        // The delete response is kept raw because the test expects 204 No Content, which has no
        // value to read.
        var deleted = await Client.DeleteAsync($"{Url}/{created.Id}");
        var get = await Client.GetAsync($"{Url}/{created.Id}");

        Assert.Equal(HttpStatusCode.NoContent, deleted.StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, get.StatusCode);
    }
}

/// <summary>
/// Named lookups that also serve a get-for-update and an autocomplete call.
/// </summary>
public abstract class NamedLookupWithAutoCompleteTests : NamedLookupTests
{
    protected NamedLookupWithAutoCompleteTests(AdminpanelApp app) : base(app)
    {
    }

    // The entity's kebab name, e.g. "patient-location" in "patient-location-for-update".
    protected abstract string Entity { get; }

    [Fact]
    public async Task Get_for_update_returns_the_name()
    {
        var created = await CreateAsync();

        // E.g. "/api/app/nationality/{id}/nationality-for-update" for the nationality subclass.
        var value = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/{created.Id}/{Entity}-for-update"));

        Assert.Equal(created.Name, value.GetProperty("name").GetString());
    }

    [Fact]
    public async Task Auto_complete_ignores_case_and_surrounding_spaces()
    {
        var created = await CreateAsync("AutoComplete");

        // The term wraps the upper-cased name in encoded spaces (%20), so a hit needs trimming and
        // case-insensitive matching; the Guid in the name makes exactly one result the expected
        // count.
        var value = await AdminpanelApp.ValueAsync(
            await Client.GetAsync($"{Url}/{Entity}-names-for-auto-complete?term=%20{created.Name.ToUpperInvariant()}%20"));

        var option = Assert.Single(value.GetProperty("results").EnumerateArray());
        Assert.Equal(created.Id, option.GetProperty("id").GetString());
        Assert.Equal(1, value.GetProperty("totalCount").GetInt32());
    }
}
