/*
 * Checks the refund-reason endpoints, whose records carry a text instead of a name: create, get,
 * list filtering, select list, update, delete and validation. Single-record calls and the select
 * list are read with ReadAsync, and only the paged list is read with ValueAsync, to match the
 * response shapes noted on the class. Each text ends in a fresh GUID, so records from other tests
 * or earlier runs do not match the filters.
 */
using System.Net;
using System.Net.Http.Json;
using Xunit;

namespace gardenor.lims.adminpanel.Tests;

// Only GetList wraps its answer in a ResultDto; the other calls return the DTO itself.
[Collection(AppCollection.Name)]
public class RefundReasonTests
{
    private const string Url = "/api/app/refund-reason";
    private readonly HttpClient Client;

    public RefundReasonTests(AdminpanelApp app)
    {
        Client = app.Client;
    }

    /// <summary>
    /// Returns the id together with the full text, such as "Reason" plus 32 hex digits. Later calls
    /// use this text both as the key and as the expected value.
    /// </summary>
    private async Task<(string Id, string Text)> CreateAsync(string text = "Reason")
    {
        text += Guid.NewGuid().ToString("N");
        var value = await AdminpanelApp.ReadAsync(await Client.PostAsJsonAsync(Url, new { text }));
        return (value.GetProperty("id").GetString()!, text);
    }

    [Fact]
    public async Task Create_then_get_returns_the_refund_reason()
    {
        var reason = await CreateAsync();

        var value = await AdminpanelApp.ReadAsync(await Client.GetAsync($"{Url}/{reason.Id}"));

        Assert.Equal(reason.Text, value.GetProperty("text").GetString());
    }

    [Fact]
    public async Task Get_list_filters_by_trimmed_text_ignoring_case_sorts_and_pages()
    {
        var prefix = "List" + Guid.NewGuid().ToString("N");
        foreach (var letter in new[] { "b", "a", "c" })
        {
            await AdminpanelApp.ReadAsync(await Client.PostAsJsonAsync(Url, new { text = prefix + letter }));
        }

        // The filter is the prefix upper-cased, with an encoded space on each side, so it finds
        // the three records only if the server trims it and compares without regard to case.
        // Sorted descending, the records are c, b, a; skipping one and taking one leaves b, and
        // totalCount is 3.
        var page = await AdminpanelApp.ValueAsync(
            await Client.GetAsync($"{Url}?Text=%20{prefix.ToUpperInvariant()}%20&Sorting=text%20desc&SkipCount=1&MaxResultCount=1"));

        Assert.Equal(3, page.GetProperty("totalCount").GetInt64());
        Assert.Equal(prefix + "b", Assert.Single(page.GetProperty("items").EnumerateArray()).GetProperty("text").GetString());
    }

    [Fact]
    public async Task Select_list_holds_id_and_text()
    {
        var reason = await CreateAsync();

        var options = await AdminpanelApp.ReadAsync(await Client.GetAsync($"{Url}/select-two-list"));

        Assert.Contains(options.EnumerateArray(), o => o.GetProperty("id").GetString() == reason.Id && o.GetProperty("text").GetString() == reason.Text);
    }

    [Fact]
    public async Task Update_changes_the_text()
    {
        var reason = await CreateAsync();

        // The update response is not checked; the get that follows is what shows whether the text
        // changed.
        await Client.PutAsJsonAsync($"{Url}/{reason.Id}", new { text = "Changed" + reason.Text });
        var value = await AdminpanelApp.ReadAsync(await Client.GetAsync($"{Url}/{reason.Id}"));

        Assert.Equal("Changed" + reason.Text, value.GetProperty("text").GetString());
    }

    [Fact]
    public async Task Delete_removes_the_refund_reason_and_a_later_get_is_not_found()
    {
        var reason = await CreateAsync();

        var deleted = await Client.DeleteAsync($"{Url}/{reason.Id}");
        var get = await Client.GetAsync($"{Url}/{reason.Id}");

        Assert.Equal(HttpStatusCode.NoContent, deleted.StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, get.StatusCode);
    }

    [Fact]
    public async Task Blank_text_is_refused_with_the_validator_message()
    {
        // Create is sent a single space and update an empty string, so whitespace-only text and
        // empty text must both produce the same message.
        var create = await Client.PostAsJsonAsync(Url, new { text = " " });
        var reason = await CreateAsync();
        var update = await Client.PutAsJsonAsync($"{Url}/{reason.Id}", new { text = "" });

        foreach (var response in new[] { create, update })
        {
            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
            var error = (await AdminpanelApp.ReadAsync(response)).GetProperty("error");
            Assert.Equal("Text is required for Refund Reason.", error.GetProperty("validationErrors")[0].GetProperty("message").GetString());
        }
    }
}
