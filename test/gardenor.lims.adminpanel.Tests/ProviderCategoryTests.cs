/*
 * Adds provider-category checks on top of the shared named-lookup-with-autocomplete tests, which
 * take their endpoint, select-list action and entity name from the three overrides. One test
 * creates a category with a fixed name and reads it back through the default-provider-category
 * route. The other sends an empty name on both create and update and expects the same validator
 * message from each.
 */
using System.Net;
using System.Net.Http.Json;
using Xunit;

namespace gardenor.lims.adminpanel.Tests;

public class ProviderCategoryTests : NamedLookupWithAutoCompleteTests
{
    public ProviderCategoryTests(AdminpanelApp app) : base(app)
    {
    }

    protected override string Url => "/api/app/provider-category";

    protected override string SelectListAction => "provider-categories-select-two-list";

    protected override string Entity => "provider-category";

    [Fact]
    public async Task Default_category_is_found_by_its_exact_name()
    {
        await AdminpanelApp.ValueAsync(await Client.PostAsJsonAsync(Url, new { name = "System Default Category" }));

        var value = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/default-provider-category"));

        Assert.Equal("System Default Category", value.GetProperty("name").GetString());
    }

    [Fact]
    public async Task Empty_name_is_refused_with_the_validator_message()
    {
        var create = await Client.PostAsJsonAsync(Url, new { name = "" });
        // A real category is created between the two calls so that the update targets an existing
        // id, and only its empty name can make it fail.
        var providerCategory = await CreateAsync();
        var update = await Client.PutAsJsonAsync($"{Url}/{providerCategory.Id}", new { name = "" });

        foreach (var response in new[] { create, update })
        {
            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
            var error = (await AdminpanelApp.ReadAsync(response)).GetProperty("error");
            Assert.Equal("Name is required for Provider Category.", error.GetProperty("validationErrors")[0].GetProperty("message").GetString());
        }
    }
}
