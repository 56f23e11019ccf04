/*
 * Drives the referring-facility endpoints through create, get, filtered list, select list, update
 * and delete, and each test makes its own records. Every name gets a fresh GUID suffix, so tests
 * that share the app collection, and a database that keeps rows between runs, do not see each
 * other's facilities. The address is built from the name, which lets the get and list tests check
 * it without storing it separately.
 */
using System.Net;
using System.Net.Http.Json;
using Xunit;

namespace gardenor.lims.adminpanel.Tests;

[Collection(AppCollection.Name)]
public class ReferringFacilityTests
{
    private const string Url = "/api/app/referring-facility";
    private readonly HttpClient Client;

    public ReferringFacilityTests(AdminpanelApp app)
    {
        Client = app.Client;
    }

    /// <summary>
    /// Returns the stored id and the suffixed name. The default "Facility" becomes "Facility"
    /// followed by 32 hex digits, because format "N" drops the hyphens, and the address becomes
    /// "Street " plus that same string.
    /// </summary>
    private async Task<(string Id, string Name)> CreateAsync(string name = "Facility", bool isActive = true)
    {
        name += Guid.NewGuid().ToString("N");
        var value = await AdminpanelApp.ValueAsync(await Client.PostAsJsonAsync(Url, new { name, address = "Street " + name, isActive }));
        return (value.GetProperty("id").GetString()!, name);
    }

    [Fact]
    public async Task Create_then_get_returns_the_facility()
    {
        var facility = await CreateAsync();

        var value = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/{facility.Id}"));

        Assert.Equal(facility.Name, value.GetProperty("name").GetString());
        Assert.Equal("Street " + facility.Name, value.GetProperty("address").GetString());
        Assert.True(value.GetProperty("isActive").GetBoolean());
    }

    [Fact]
    public async Task Get_list_filters_by_name_address_and_activity_sorts_and_pages()
    {
        var prefix = "List" + Guid.NewGuid().ToString("N");
        foreach (var letter in new[] { "b", "a", "c", "d" })
        {
            // Four facilities share the prefix and the address, and only d is inactive, so the
            // IsActive=true filter leaves a, b and c.
            await AdminpanelApp.ValueAsync(await Client.PostAsJsonAsync(Url, new { name = prefix + letter, address = "Street " + prefix, isActive = letter != "d" }));
        }

        // Sorted by name descending, the three matches are c, b, a. Skipping one and taking one
        // returns b, while totalCount still counts all three matches.
        var page = await AdminpanelApp.ValueAsync(await Client.GetAsync(
            $"{Url}?Name={prefix}&Address=Street%20{prefix}&IsActive=true&Sorting=name%20desc&SkipCount=1&MaxResultCount=1"));

        Assert.Equal(3, page.GetProperty("totalCount").GetInt64());
        Assert.Equal(prefix + "b", Assert.Single(page.GetProperty("items").EnumerateArray()).GetProperty("name").GetString());
    }

    [Fact]
    public async Task Select_list_holds_id_and_name()
    {
        var facility = await CreateAsync();

        var options = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/referring-facility-select-two-list"));

        Assert.Contains(options.EnumerateArray(), o => o.GetProperty("id").GetString() == facility.Id && o.GetProperty("text").GetString() == facility.Name);
    }

    [Fact]
    public async Task Update_changes_name_address_and_activity()
    {
        var facility = await CreateAsync();

        await AdminpanelApp.ValueAsync(await Client.PutAsJsonAsync($"{Url}/{facility.Id}",
            new { name = "Renamed" + facility.Name, address = "Moved", isActive = false }));
        var value = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/{facility.Id}"));

        Assert.Equal("Renamed" + facility.Name, value.GetProperty("name").GetString());
        Assert.Equal("Moved", value.GetProperty("address").GetString());
        Assert.False(value.GetProperty("isActive").GetBoolean());
    }

    [Fact]
    public async Task Delete_removes_the_facility_and_a_later_get_is_not_found()
    {
        var facility = await CreateAsync();

        // The raw responses are kept rather than unwrapped, because the status codes themselves,
        // 204 for the delete and then 404 for the get, are what is checked.
        var deleted = await Client.DeleteAsync($"{Url}/{facility.Id}");
        var get = await Client.GetAsync($"{Url}/{facility.Id}");

        Assert.Equal(HttpStatusCode.NoContent, deleted.StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, get.StatusCode);
    }
}
