/*
 * Tests main price lists over HTTP: create, reads by id and by name, filtered paging and the
 * select list, rename, activation toggles, delete, the change log and validation. Most lists come
 * from Pricing. The paging test posts its own lists under a unique prefix, so the name filter sees
 * only those.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Xunit;

namespace gardenor.lims.adminpanel.Tests;

[Collection(AppCollection.Name)]
public class MainPriceListTests
{
    private const string Url = "/api/app/main-price-list";
    private readonly HttpClient Client;
    private readonly Pricing Pricing;

    public MainPriceListTests(AdminpanelApp app)
    {
        Client = app.Client;
        Pricing = new Pricing(app.Client);
    }

    /// <summary>
    /// Unlike the other classes' GetAsync helpers, this one takes an id and returns the unwrapped
    /// list.
    /// </summary>
    private async Task<JsonElement> GetAsync(string id) => await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/{id}"));

    [Fact]
    public async Task Create_then_get_by_id_and_by_name_returns_the_list()
    {
        var list = await Pricing.PriceListAsync();
        var name = list.GetProperty("name").GetString();

        var byId = await GetAsync(Pricing.Id(list));
        var byName = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/main-price-list-by-name?name={name}"));
        // Prefixing "none" gives a name that matches no list; the by-name read then reports
        // isFailed rather than a 404.
        var unknown = await AdminpanelApp.ReadAsync(await Client.GetAsync($"{Url}/main-price-list-by-name?name=none{name}"));

        Assert.Equal(name, byId.GetProperty("name").GetString());
        // A Pricing list has the code "C" plus its name and the note "Note".
        Assert.Equal("C" + name, byId.GetProperty("code").GetString());
        Assert.Equal("Note", byId.GetProperty("note").GetString());
        Assert.True(byId.GetProperty("activeStatus").GetBoolean());
        Assert.Equal(Pricing.Id(list), Pricing.Id(byName));
        Assert.True(unknown.GetProperty("isFailed").GetBoolean());
    }

    [Fact]
    public async Task Get_list_filters_sorts_and_pages_and_the_select_list_holds_every_list()
    {
        var prefix = Pricing.Unique("List");
        foreach (var letter in new[] { "b", "a", "c", "d" })
        {
            // Only "d" is created inactive; "a", "b" and "c" are active.
            await AdminpanelApp.ValueAsync(await Client.PostAsJsonAsync(Url, new { code = prefix + letter, name = prefix + letter, note = "", activeStatus = letter != "d" }));
        }

        // ActiveStatus=true keeps a, b and c. Sorted descending they are c, b, a, so SkipCount=1
        // with one row per page leaves b.
        var page = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}?Name={prefix}&ActiveStatus=true&Sorting=name%20desc&SkipCount=1&MaxResultCount=1"));
        var options = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/main-price-lists-select-two-list"));

        Assert.Equal(3, page.GetProperty("totalCount").GetInt64());
        Assert.Equal(prefix + "b", Assert.Single(page.GetProperty("items").EnumerateArray()).GetProperty("name").GetString());
        // The select list includes the inactive "d" list.
        Assert.Contains(options.EnumerateArray(), o => o.GetProperty("text").GetString() == prefix + "d");
    }

    [Fact]
    public async Task Update_renames_the_list_and_its_priced_services()
    {
        var list = await Pricing.PriceListAsync();
        await Pricing.PriceAsync(list, await Pricing.ServiceAsync(), 10);
        var renamed = Pricing.Unique("Renamed");

        // The update body carries only name and note, with no code.
        await AdminpanelApp.ValueAsync(await Client.PutAsJsonAsync($"{Url}/{Pricing.Id(list)}", new { name = renamed, note = "New note" }));
        var stored = await GetAsync(Pricing.Id(list));
        var prices = await AdminpanelApp.ValueAsync(await Client.GetAsync($"/api/app/main-price-list-service?MainPriceListId={Pricing.Id(list)}"));

        Assert.Equal(renamed, stored.GetProperty("name").GetString());
        Assert.Equal("New note", stored.GetProperty("note").GetString());
        // The priced service's copy of the list name follows the rename.
        Assert.Equal(renamed, prices.GetProperty("items")[0].GetProperty("mainPriceListName").GetString());
    }

    [Fact]
    public async Task Deactivate_and_activate_set_the_status()
    {
        var list = await Pricing.PriceListAsync();

        // A read follows each toggle, so both states are captured.
        await AdminpanelApp.ReadAsync(await Client.PostAsync($"{Url}/{Pricing.Id(list)}/deactivate-main-price-list", null));
        var inactive = await GetAsync(Pricing.Id(list));
        await AdminpanelApp.ReadAsync(await Client.PostAsync($"{Url}/{Pricing.Id(list)}/activate-main-price-list", null));
        var active = await GetAsync(Pricing.Id(list));

        Assert.False(inactive.GetProperty("activeStatus").GetBoolean());
        Assert.True(active.GetProperty("activeStatus").GetBoolean());
    }

    [Fact]
    public async Task Delete_removes_the_list()
    {
        var list = await Pricing.PriceListAsync();

        var deleted = await AdminpanelApp.ReadAsync(await Client.DeleteAsync($"{Url}/{Pricing.Id(list)}"));
        var get = await Client.GetAsync($"{Url}/{Pricing.Id(list)}");

        Assert.True(deleted.GetProperty("isSuccess").GetBoolean());
        Assert.Equal(HttpStatusCode.NotFound, get.StatusCode);
    }

    [Fact]
    public async Task The_log_lists_what_was_done_to_the_list_s_services()
    {
        var list = await Pricing.PriceListAsync();
        var service = await Pricing.ServiceAsync();
        var priced = await Pricing.PriceAsync(list, service, 100);
        // Setting the price from 100 to 120 and then a 5% raise gives, with the original pricing,
        // three log entries.
        await Client.PutAsync($"/api/app/main-price-list-service/{priced}/service-price?newPrice=120", null);
        await Client.PostAsync($"/api/app/main-price-list-service/{Pricing.Id(list)}/raise-main-price-list-services-price?raisePercentage=5", null);

        // Newest first with two per page gives the raise entry and then the price change.
        var log = await AdminpanelApp.ValueAsync(await Client.GetAsync(
            $"{Url}/main-price-list-log-list?MainPriceListId={Pricing.Id(list)}&Sorting=creationTime%20desc&MaxResultCount=2"));

        Assert.Equal(3, log.GetProperty("totalCount").GetInt64());
        var (raise, price) = (log.GetProperty("items")[0], log.GetProperty("items")[1]);
        Assert.Equal(4, raise.GetProperty("action").GetInt32());
        Assert.Equal(5, raise.GetProperty("raisePercentage").GetDecimal());
        Assert.Equal(2, price.GetProperty("action").GetInt32());
        Assert.Equal(service.GetProperty("name").GetString(), price.GetProperty("serviceName").GetString());
        // The price change entry records both the old price and the new price.
        Assert.Equal((100m, 120m), (price.GetProperty("serviceOldPrice").GetDecimal(), price.GetProperty("serviceUpdatedPrice").GetDecimal()));
    }

    [Fact]
    public async Task Empty_code_and_name_are_refused()
    {
        var list = await Pricing.PriceListAsync();

        var empty = await Client.PostAsJsonAsync(Url, new { code = "", name = "" });
        // An update with an empty name is refused with 400, just like the create.
        var emptyUpdate = await Client.PutAsJsonAsync($"{Url}/{Pricing.Id(list)}", new { name = "" });

        Assert.Equal(HttpStatusCode.BadRequest, empty.StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, emptyUpdate.StatusCode);
        // The first validation message is the one about the missing Code.
        Assert.Equal("Code is required for MainPriceList.",
            (await AdminpanelApp.ReadAsync(empty)).GetProperty("error").GetProperty("validationErrors")[0].GetProperty("message").GetString());
    }
}
