/*
 * Adds empty-name validation to the shared named-lookup tests for the specialty endpoint, which
 * supplies only its URL and select-list action. The create response and the update response are
 * both expected to be 400 with the same first validation message.
 */
using System.Net;
using System.Net.Http.Json;
using Xunit;

namespace gardenor.lims.adminpanel.Tests;

public class SpecialtyTests : NamedLookupTests
{
    public SpecialtyTests(AdminpanelApp app) : base(app)
    {
    }

    protected override string Url => "/api/app/specialty";

    protected override string SelectListAction => "specialties-select-two-list";

    [Fact]
    public async Task Empty_name_is_refused_with_the_validator_message()
    {
        var create = await Client.PostAsJsonAsync(Url, new { name = "" });
        // A real specialty is created so that the empty-name update targets an existing id.
        var specialty = await CreateAsync();
        var update = await Client.PutAsJsonAsync($"{Url}/{specialty.Id}", new { name = "" });

        foreach (var response in new[] { create, update })
        {
            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
            var error = (await AdminpanelApp.ReadAsync(response)).GetProperty("error");
            // The validators pass the label with a leading space.
            Assert.Equal("Name is required for  Specialty.", error.GetProperty("validationErrors")[0].GetProperty("message").GetString());
        }
    }
}
