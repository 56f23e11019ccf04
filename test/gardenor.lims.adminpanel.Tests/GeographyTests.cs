/*
 * Tests for the country, state, city and region HTTP API, run against the shared AdminpanelApp
 * client. Each test first calls CreatePlaceAsync, which posts a fresh country, then a state, city
 * and region in parent-first order, all named with one GUID suffix so that filters and by-name
 * lookups match only this test's rows. The tests then read back, list, rename, delete or send
 * invalid bodies, and check the responses. Child bodies carry their parents' ids and names, and
 * the rename tests check that those stored names follow a parent's rename.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Xunit;

namespace gardenor.lims.adminpanel.Tests;

/// <summary>
/// The tests join the AppCollection, so they get the same AdminpanelApp fixture, and xUnit does not
/// run them in parallel with other tests in that collection.
/// </summary>
[Collection(AppCollection.Name)]
public class GeographyTests
{
    private readonly HttpClient Client;

    public GeographyTests(AdminpanelApp app)
    {
        Client = app.Client;
    }

    /// <summary>
    /// Holds the four created ids plus the suffix, so asserts can rebuild each expected name, such
    /// as "Country" + Suffix.
    /// </summary>
    private record Place(string CountryId, string StateId, string CityId, string RegionId, string Suffix);

    /// <summary>
    /// Posts to the area's endpoint and returns the "id" from the value that
    /// AdminpanelApp.ValueAsync reads from the response.
    /// </summary>
    private async Task<string> CreateAsync(string area, object body) =>
        (await AdminpanelApp.ValueAsync(await Client.PostAsJsonAsync($"/api/app/{area}", body))).GetProperty("id").GetString()!;

    // A country with one state, city and region.
    private async Task<Place> CreatePlaceAsync()
    {
        // Format "N" gives 32 hex digits without hyphens. The suffix makes every name unique
        // across tests and runs.
        var s = Guid.NewGuid().ToString("N");
        var countryId = await CreateAsync("country", new { countryName = "Country" + s });
        // Each child body carries both the ids and the names of all its parents, so the names are
        // stored on the child as well as on the parent.
        var stateId = await CreateAsync("state", new { stateName = "State" + s, countryId, countryName = "Country" + s });
        var cityId = await CreateAsync("city", new { cityName = "City" + s, stateId, stateName = "State" + s, countryId, countryName = "Country" + s });
        var regionId = await CreateAsync("region", new
        {
            regionName = "Region" + s, cityId, cityName = "City" + s, stateId, stateName = "State" + s, countryId, countryName = "Country" + s,
        });
        // Only ids and the suffix are kept. Tests fetch any other data they need again.
        return new Place(countryId, stateId, cityId, regionId, s);
    }

    private async Task<JsonElement> GetAsync(string area, string id) =>
        await AdminpanelApp.ValueAsync(await Client.GetAsync($"/api/app/{area}/{id}"));

    [Fact]
    public async Task Created_places_read_back_with_their_parents()
    {
        var place = await CreatePlaceAsync();

        var region = await GetAsync("region", place.RegionId);
        // The name query works only because the region name is unique to this test.
        var byName = await AdminpanelApp.ValueAsync(await Client.GetAsync($"/api/app/region/region-by-name?name=Region{place.Suffix}"));

        Assert.Equal("Country" + place.Suffix, (await GetAsync("country", place.CountryId)).GetProperty("countryName").GetString());
        Assert.Equal("Country" + place.Suffix, (await GetAsync("state", place.StateId)).GetProperty("countryName").GetString());
        Assert.Equal("State" + place.Suffix, (await GetAsync("city", place.CityId)).GetProperty("stateName").GetString());
        Assert.Equal("City" + place.Suffix, region.GetProperty("cityName").GetString());
        Assert.Equal(place.RegionId, byName.GetProperty("id").GetString());
    }

    [Fact]
    public async Task Lists_and_select_lists_hold_the_children_of_a_parent()
    {
        var place = await CreatePlaceAsync();

        // The unique-name filter should leave exactly one country, and MaxResultCount=5 only caps
        // the page size.
        var countries = await AdminpanelApp.ValueAsync(await Client.GetAsync($"/api/app/country?CountryName=Country{place.Suffix}&MaxResultCount=5"));
        var states = await AdminpanelApp.ValueAsync(await Client.GetAsync($"/api/app/state?CountryId={place.CountryId}&Sorting=stateName"));
        var cities = await AdminpanelApp.ValueAsync(await Client.GetAsync($"/api/app/city?StateId={place.StateId}"));
        var regions = await AdminpanelApp.ValueAsync(await Client.GetAsync($"/api/app/region?CityId={place.CityId}"));
        var countryOptions = await AdminpanelApp.ValueAsync(await Client.GetAsync("/api/app/country/countries-select-two-list"));
        var stateOptions = await AdminpanelApp.ValueAsync(await Client.GetAsync($"/api/app/state/states-select-two-list-by-country-id?countryId={place.CountryId}"));
        var cityOptions = await AdminpanelApp.ValueAsync(await Client.GetAsync($"/api/app/city/cities-select-two-list-by-state-id?stateId={place.StateId}"));
        var regionOptions = await AdminpanelApp.ValueAsync(await Client.GetAsync($"/api/app/region/regions-select-two-list-by-city-id?cityId={place.CityId}"));

        // Each paged list is filtered by this test's unique name or parent id, so it must report a
        // totalCount of exactly 1, with this test's row as its first item.
        foreach (var (page, id) in new[] { (countries, place.CountryId), (states, place.StateId), (cities, place.CityId), (regions, place.RegionId) })
        {
            Assert.Equal(1, page.GetProperty("totalCount").GetInt64());
            Assert.Equal(id, page.GetProperty("items")[0].GetProperty("id").GetString());
        }

        Assert.Contains(countryOptions.EnumerateArray(), o => o.GetProperty("id").GetString() == place.CountryId);
        // Assert.Single fails on zero or on several options, and otherwise returns the one option,
        // whose id must be the created state's.
        Assert.Equal(place.StateId, Assert.Single(stateOptions.EnumerateArray()).GetProperty("id").GetString());
        Assert.Equal(place.CityId, Assert.Single(cityOptions.EnumerateArray()).GetProperty("id").GetString());
        Assert.Equal(place.RegionId, Assert.Single(regionOptions.EnumerateArray()).GetProperty("id").GetString());
    }

    [Fact]
    public async Task A_country_rename_reaches_its_states_cities_and_regions()
    {
        var place = await CreatePlaceAsync();

        // The update body holds only the new name. No child is updated directly.
        await AdminpanelApp.ValueAsync(await Client.PutAsJsonAsync($"/api/app/country/{place.CountryId}", new { countryName = "Renamed" + place.Suffix }));

        // State, city and region are read again, and each must show the renamed country name it
        // stores.
        Assert.Equal("Renamed" + place.Suffix, (await GetAsync("state", place.StateId)).GetProperty("countryName").GetString());
        Assert.Equal("Renamed" + place.Suffix, (await GetAsync("city", place.CityId)).GetProperty("countryName").GetString());
        Assert.Equal("Renamed" + place.Suffix, (await GetAsync("region", place.RegionId)).GetProperty("countryName").GetString());
    }

    [Fact]
    public async Task State_and_city_renames_reach_their_children()
    {
        var place = await CreatePlaceAsync();

        // The state is renamed first, then the city, then the region. The region is then expected
        // to hold the new state, city and region names together.
        await AdminpanelApp.ValueAsync(await Client.PutAsJsonAsync($"/api/app/state/{place.StateId}", new { stateName = "NewState" + place.Suffix }));
        await AdminpanelApp.ValueAsync(await Client.PutAsJsonAsync($"/api/app/city/{place.CityId}", new { cityName = "NewCity" + place.Suffix }));
        await AdminpanelApp.ValueAsync(await Client.PutAsJsonAsync($"/api/app/region/{place.RegionId}", new { regionName = "NewRegion" + place.Suffix }));

        var region = await GetAsync("region", place.RegionId);
        Assert.Equal("NewState" + place.Suffix, (await GetAsync("city", place.CityId)).GetProperty("stateName").GetString());
        Assert.Equal("NewState" + place.Suffix, region.GetProperty("stateName").GetString());
        Assert.Equal("NewCity" + place.Suffix, region.GetProperty("cityName").GetString());
        Assert.Equal("NewRegion" + place.Suffix, region.GetProperty("regionName").GetString());
    }

    [Fact]
    public async Task Deleted_places_are_not_found()
    {
        var place = await CreatePlaceAsync();

        // Deletes run from region up to country, the child before its parent. Each delete must
        // return 204, and a get right after must return 404.
        foreach (var (area, id) in new[] { ("region", place.RegionId), ("city", place.CityId), ("state", place.StateId), ("country", place.CountryId) })
        {
            Assert.Equal(HttpStatusCode.NoContent, (await Client.DeleteAsync($"/api/app/{area}/{id}")).StatusCode);
            Assert.Equal(HttpStatusCode.NotFound, (await Client.GetAsync($"/api/app/{area}/{id}")).StatusCode);
        }
    }

    [Fact]
    public async Task Empty_names_and_missing_parents_are_refused()
    {
        var place = await CreatePlaceAsync();

        // Eight requests are awaited one by one, and each breaks one rule: an empty name on create
        // or update, a state with no countryId, or a region with only a name.
        var refused = new[]
        {
            await Client.PostAsJsonAsync("/api/app/country", new { countryName = "" }),
            await Client.PutAsJsonAsync($"/api/app/country/{place.CountryId}", new { countryName = "" }),
            await Client.PostAsJsonAsync("/api/app/state", new { stateName = "S", countryName = "C" }),
            await Client.PutAsJsonAsync($"/api/app/state/{place.StateId}", new { stateName = "" }),
            await Client.PostAsJsonAsync("/api/app/city", new { cityName = "", stateId = place.StateId, stateName = "S", countryId = place.CountryId, countryName = "C" }),
            await Client.PutAsJsonAsync($"/api/app/city/{place.CityId}", new { cityName = "" }),
            await Client.PostAsJsonAsync("/api/app/region", new { regionName = "R" }),
            await Client.PutAsJsonAsync($"/api/app/region/{place.RegionId}", new { regionName = "" }),
        };

        // Every one of the eight responses must be 400 Bad Request.
        Assert.All(refused, r => Assert.Equal(HttpStatusCode.BadRequest, r.StatusCode));
    }
}
