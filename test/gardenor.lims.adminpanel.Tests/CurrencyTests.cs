/*
 * Exercises the currency endpoints end to end (create, read, list, select list, update, delete)
 * together with the exchange rate and name rules. Input builds every request body from one name,
 * deriving code and description from it, so a read-back can be checked field by field. CreateAsync
 * appends a GUID to the name so that currencies made by tests sharing the collection's database do
 * not collide, and the list test narrows its query to its own prefix for the same reason.
 */
using System.Net;
using System.Net.Http.Json;
using Xunit;

namespace gardenor.lims.adminpanel.Tests;

[Collection(AppCollection.Name)]
public class CurrencyTests
{
    /// <summary>
    /// Ids are appended to this route for get, update and delete, and query strings for the list.
    /// </summary>
    private const string Url = "/api/app/currency";
    private readonly HttpClient Client;

    public CurrencyTests(AdminpanelApp app)
    {
        Client = app.Client;
    }

    /// <summary>
    /// Name X gives code CX and description About X; the default rate 2.5 suits a non-default
    /// currency.
    /// </summary>
    private static object Input(string name, decimal exchangeRate = 2.5m, bool isDefault = false, bool isActive = true) =>
        new { code = "C" + name, name, exchangeRate, description = "About " + name, isActive, isDefault };

    private async Task<(string Id, string Name)> CreateAsync(string name = "Currency")
    {
        // The GUID in N format is 32 hex digits without dashes, appended so the name matches no
        // other test's currency.
        name += Guid.NewGuid().ToString("N");
        var value = await AdminpanelApp.ValueAsync(await Client.PostAsJsonAsync(Url, Input(name)));
        return (value.GetProperty("id").GetString()!, name);
    }

    [Fact]
    public async Task Create_then_get_returns_the_currency()
    {
        var currency = await CreateAsync();

        var value = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/{currency.Id}"));

        Assert.Equal(currency.Name, value.GetProperty("name").GetString());
        Assert.Equal("C" + currency.Name, value.GetProperty("code").GetString());
        Assert.Equal(2.5m, value.GetProperty("exchangeRate").GetDecimal());
        Assert.Equal("About " + currency.Name, value.GetProperty("description").GetString());
        Assert.True(value.GetProperty("isActive").GetBoolean());
        Assert.False(value.GetProperty("isDefault").GetBoolean());
    }

    [Fact]
    public async Task A_default_currency_with_a_rate_of_one_is_created()
    {
        // A default currency must have rate 1, so this create meets the rule.
        var name = "Default" + Guid.NewGuid().ToString("N");

        var value = await AdminpanelApp.ValueAsync(await Client.PostAsJsonAsync(Url, Input(name, 1, isDefault: true)));

        Assert.True(value.GetProperty("isDefault").GetBoolean());
        Assert.Equal(1m, value.GetProperty("exchangeRate").GetDecimal());
    }

    [Fact]
    public async Task Get_list_filters_sorts_and_pages()
    {
        var prefix = "List" + Guid.NewGuid().ToString("N");
        // Four currencies under one prefix, added out of order; only d is inactive.
        foreach (var letter in new[] { "b", "a", "c", "d" })
        {
            await AdminpanelApp.ValueAsync(await Client.PostAsJsonAsync(Url, Input(prefix + letter, isActive: letter != "d")));
        }

        // IsActive=true leaves a, b and c (total 3); sorting by name descending gives c, b, a, and
        // skipping one with page size one returns b.
        var page = await AdminpanelApp.ValueAsync(await Client.GetAsync(
            $"{Url}?Name={prefix}&Code=C{prefix}&Description={prefix}&IsActive=true&IsDefault=false&Sorting=name%20desc&SkipCount=1&MaxResultCount=1"));

        Assert.Equal(3, page.GetProperty("totalCount").GetInt64());
        Assert.Equal(prefix + "b", Assert.Single(page.GetProperty("items").EnumerateArray()).GetProperty("name").GetString());
    }

    [Fact]
    public async Task Select_list_holds_inactive_currencies_too()
    {
        var name = "Inactive" + Guid.NewGuid().ToString("N");
        var id = (await AdminpanelApp.ValueAsync(await Client.PostAsJsonAsync(Url, Input(name, isActive: false)))).GetProperty("id").GetString();

        var options = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/currencies-select-two-list"));

        // The inactive currency appears with its name as the option text.
        Assert.Contains(options.EnumerateArray(), o => o.GetProperty("id").GetString() == id && o.GetProperty("text").GetString() == name);
    }

    [Fact]
    public async Task Update_changes_every_field()
    {
        var currency = await CreateAsync();
        var renamed = "Renamed" + currency.Name;

        // Rate 1 goes with isDefault true, so the update also meets the default-rate rule.
        await AdminpanelApp.ValueAsync(await Client.PutAsJsonAsync($"{Url}/{currency.Id}", Input(renamed, 1, isDefault: true, isActive: false)));
        var value = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/{currency.Id}"));

        Assert.Equal(renamed, value.GetProperty("name").GetString());
        Assert.Equal("C" + renamed, value.GetProperty("code").GetString());
        Assert.Equal(1m, value.GetProperty("exchangeRate").GetDecimal());
        Assert.True(value.GetProperty("isDefault").GetBoolean());
        Assert.False(value.GetProperty("isActive").GetBoolean());
    }

    [Fact]
    public async Task Delete_removes_the_currency_and_a_later_get_is_not_found()
    {
        var currency = await CreateAsync();

        var deleted = await AdminpanelApp.ReadAsync(await Client.DeleteAsync($"{Url}/{currency.Id}"));
        var get = await Client.GetAsync($"{Url}/{currency.Id}");

        Assert.True(deleted.GetProperty("isSuccess").GetBoolean());
        Assert.Equal(HttpStatusCode.NotFound, get.StatusCode);
    }

    /// <summary>
    /// Rates arrive as double because attribute arguments cannot be decimal, and are cast back
    /// before use.
    /// </summary>
    [Theory]
    [InlineData(true, 1.5, "The exchange rate of the default currency must be 1.")]
    [InlineData(false, 0, "The exchange rate of a non-default currency must be greater than 0.")]
    [InlineData(false, -2, "The exchange rate of a non-default currency must be greater than 0.")]
    public async Task Exchange_rate_rules_refuse_create_and_update(bool isDefault, double exchangeRate, string message)
    {
        // An existing currency is made first so the same invalid input can also be sent as an
        // update.
        var currency = await CreateAsync();
        var input = Input("Refused" + currency.Name, (decimal)exchangeRate, isDefault);

        var create = await AdminpanelApp.ReadAsync(await Client.PostAsJsonAsync(Url, input));
        var update = await AdminpanelApp.ReadAsync(await Client.PutAsJsonAsync($"{Url}/{currency.Id}", input));
        // Re-read to show the refused update left the currency as it was created.
        var stored = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/{currency.Id}"));

        foreach (var result in new[] { create, update })
        {
            // Each call answers a failed result, not an HTTP error, with the rule's message as its
            // first error.
            Assert.True(result.GetProperty("isFailed").GetBoolean());
            Assert.Equal(message, result.GetProperty("errors")[0].GetProperty("message").GetString());
        }
        Assert.Equal(currency.Name, stored.GetProperty("name").GetString());
    }

    [Fact]
    public async Task Empty_name_is_refused_with_the_validator_message()
    {
        // An empty name on create and a single space on update; both get the same validator
        // message, so whitespace counts as no name.
        var create = await Client.PostAsJsonAsync(Url, Input(""));
        var currency = await CreateAsync();
        var update = await Client.PutAsJsonAsync($"{Url}/{currency.Id}", Input(" "));

        foreach (var response in new[] { create, update })
        {
            // Unlike the rate rules, a missing name is a 400 with the message under
            // validationErrors.
            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
            var error = (await AdminpanelApp.ReadAsync(response)).GetProperty("error");
            Assert.Equal("Name is required for Currency.", error.GetProperty("validationErrors")[0].GetProperty("message").GetString());
        }
    }
}
