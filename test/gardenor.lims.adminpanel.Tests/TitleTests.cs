/*
 * Adds title-specific checks to the shared named-lookup tests: lookup by code, the code surviving
 * an update, empty-name validation and the page-size limit. CreateBody is overridden so that each
 * title made through it also gets a code equal to its unique name. That is why these tests can
 * look a title up by its name.
 */
using System.Net;
using System.Net.Http.Json;
using Xunit;

namespace gardenor.lims.adminpanel.Tests;

public class TitleTests : NamedLookupTests
{
    public TitleTests(AdminpanelApp app) : base(app)
    {
    }

    protected override string Url => "/api/app/title";

    protected override string SelectListAction => "titles-select-two-list";

    // The code is the lab system's title id; here it is the unique name itself.
    protected override object CreateBody(string name) => new { name, code = name };

    [Fact]
    public async Task Get_by_code_finds_the_title_and_fails_for_an_unknown_code()
    {
        var title = await CreateAsync();

        var value = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/by-code?code={title.Name}"));
        // Prefixing "none-" gives a code that no title has, so the response body must report a
        // failed result with the not-found message.
        var unknown = await AdminpanelApp.ReadAsync(await Client.GetAsync($"{Url}/by-code?code=none-{title.Name}"));

        Assert.Equal(title.Id, value.GetProperty("id").GetString());
        Assert.True(unknown.GetProperty("isFailed").GetBoolean());
        Assert.Equal("Title not found", unknown.GetProperty("errors")[0].GetProperty("message").GetString());
    }

    [Fact]
    public async Task Update_keeps_the_code()
    {
        var title = await CreateAsync();

        // The update sends no code, and the stored code must still be the original one.
        await AdminpanelApp.ValueAsync(await Client.PutAsJsonAsync($"{Url}/{title.Id}", new { name = "Renamed" }));
        var value = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/{title.Id}"));

        Assert.Equal(title.Name, value.GetProperty("code").GetString());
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
    public async Task A_page_larger_than_the_maximum_is_refused()
    {
        // 1001 is just past the page size this test expects the endpoint to allow, so the request
        // must be rejected with 400.
        var response = await Client.GetAsync($"{Url}?MaxResultCount=1001");

        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
    }
}
