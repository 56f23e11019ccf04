/*
 * Exercises the service endpoints through the shared Pricing helper, which builds request bodies,
 * unique names and service-type constants, and through EventQueue, which listens for published
 * entity events. The tests cover laboratory code assignment and code lookup, external services
 * with questions, list filtering, select and autocomplete searches, profile and child relations,
 * the pathology update event, and deletion removing a service from price lists. Event listeners
 * are bound at the start of a test, before the request that should publish.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Xunit;

namespace gardenor.lims.adminpanel.Tests;

[Collection(AppCollection.Name)]
public class ServiceTests
{
    private const string Url = "/api/app/service-service";
    private readonly HttpClient Client;
    private readonly Pricing Pricing;

    public ServiceTests(AdminpanelApp app)
    {
        Client = app.Client;
        Pricing = new Pricing(app.Client);
    }

    private async Task<JsonElement> GetAsync(string id) => await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/{id}"));

    [Fact]
    public async Task A_laboratory_service_is_created_in_GLAB_and_takes_its_analysis_id_as_code()
    {
        await using var created = await EventQueue.BindAsync("gardenor.lims.adminpanel.Service.ServiceEto.Created");
        var name = Pricing.Unique("Lab");

        // For a laboratory service the test expects the returned code to be a positive integer. It
        // then reuses that code for the by-code lookup and for the mapping call.
        var service = await AdminpanelApp.ValueAsync(await Client.PostAsJsonAsync(Url, Pricing.ServiceBody(name, Pricing.Laboratory)));
        var code = service.GetProperty("code").GetString()!;
        var byCode = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/by-code?code={code}"));
        var mapped = await AdminpanelApp.ValueAsync(await Client.PostAsync($"{Url}/try-ensure-external-service-mapping-by-code?code={code}", null));

        Assert.True(int.Parse(code) > 0);
        Assert.Equal(Pricing.Id(service), Pricing.Id(byCode));
        Assert.Equal(name, (await GetAsync(Pricing.Id(service))).GetProperty("name").GetString());
        Assert.True(mapped.GetBoolean());
        // Waits for the created event whose entity id is this service, which skips events from
        // other tests, and checks that the event already carries the assigned code.
        var eto = await created.NextAsync(e => e.GetProperty("entity").GetProperty("id").GetString() == Pricing.Id(service));
        Assert.Equal(code, eto.GetProperty("entity").GetProperty("code").GetString());
    }

    [Fact]
    public async Task An_external_service_keeps_its_code_and_questions()
    {
        var name = Pricing.Unique("External");
        var questionId = Guid.NewGuid();

        // An external service is sent with its own code, "C" plus the unique name. The stored
        // record must keep that code unchanged, along with the type and the question id.
        var service = await AdminpanelApp.ValueAsync(await Client.PostAsJsonAsync(Url, new
        {
            code = "C" + name, hisCode = "H" + name, name, serviceType = Pricing.External, isActive = true,
            questions = new[] { new { questionId, questionName = "Fasting?" } },
        }));
        var stored = await GetAsync(Pricing.Id(service));

        Assert.Equal("C" + name, stored.GetProperty("code").GetString());
        Assert.Equal(Pricing.External, stored.GetProperty("serviceType").GetInt32());
        Assert.Equal(questionId.ToString(), stored.GetProperty("questions")[0].GetProperty("questionId").GetString());
    }

    [Fact]
    public async Task Get_list_filters_sorts_and_pages()
    {
        var prefix = Pricing.Unique("List");
        foreach (var letter in new[] { "b", "a", "c", "d" })
        {
            // ServiceBody is called without a type here, yet the list query filters on the
            // external type and expects three matches, so the default type must be external.
            // Service d is inactive and drops out.
            await AdminpanelApp.ValueAsync(await Client.PostAsJsonAsync(Url, Pricing.ServiceBody(prefix + letter, isActive: letter != "d")));
        }

        // Sorted by name descending, the matches are c, b, a; skipping one and taking one leaves
        // b.
        var page = await AdminpanelApp.ValueAsync(await Client.GetAsync(
            $"{Url}?Name={prefix}&ServiceType={Pricing.External}&IsActive=true&Sorting=name%20desc&SkipCount=1&MaxResultCount=1"));

        Assert.Equal(3, page.GetProperty("totalCount").GetInt64());
        Assert.Equal(prefix + "b", Assert.Single(page.GetProperty("items").EnumerateArray()).GetProperty("name").GetString());
    }

    [Fact]
    public async Task Select_and_auto_complete_lists_find_services_by_name()
    {
        var child = await Pricing.ServiceAsync("Child");
        var profile = await AdminpanelApp.ValueAsync(await Client.PostAsJsonAsync(Url, new
        {
            code = Pricing.Unique("P"), hisCode = "HP", name = "Profile" + child.GetProperty("name").GetString(), serviceType = Pricing.External,
            isProfile = true, childServices = new[] { new { serviceId = Pricing.Id(child), serviceName = child.GetProperty("name").GetString() } },
        }));
        // The term is the child's name upper-cased with a space on each side, so the searches
        // match only if they trim and ignore case. The profile's name contains the child's name,
        // so the name searches find two services, while the not-profile search finds only the
        // child.
        var term = " " + child.GetProperty("name").GetString()!.ToUpper() + " ";

        var select = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/services-select-two-list"));
        var all = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/services-for-auto-complete?term={term}"));
        var notProfiles = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/not-profile-services-for-auto-complete?term={term}"));
        var names = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/service-names-for-auto-complete?term={term}"));

        Assert.Contains(select.EnumerateArray(), o => o.GetProperty("id").GetString() == Pricing.Id(profile));
        Assert.Equal(2, all.GetProperty("totalCount").GetInt32());
        Assert.Equal(2, names.GetProperty("results").GetArrayLength());
        Assert.Equal(Pricing.Id(child), Assert.Single(notProfiles.GetProperty("results").EnumerateArray()).GetProperty("id").GetString());
    }

    [Fact]
    public async Task A_child_of_a_profile_cannot_be_a_profile_and_finds_its_parents()
    {
        var child = await Pricing.ServiceAsync("Child");
        var single = await Pricing.ServiceAsync("Single");
        var profile = await AdminpanelApp.ValueAsync(await Client.PostAsJsonAsync(Url, new
        {
            code = Pricing.Unique("P"), hisCode = "HP", name = Pricing.Unique("Profile"), serviceType = Pricing.External, isProfile = true,
            childServices = new[] { new { serviceId = Pricing.Id(child), serviceName = "Child" } },
        }));

        // A service already listed as the child of a profile answers false, while a service with
        // no parent answers true.
        var childCan = await AdminpanelApp.ValueAsync(await Client.PostAsync($"{Url}/check-if-service-can-be-profile?serviceId={Pricing.Id(child)}", null));
        var singleCan = await AdminpanelApp.ValueAsync(await Client.PostAsync($"{Url}/check-if-service-can-be-profile?serviceId={Pricing.Id(single)}", null));
        // Both ids are passed as one comma-separated value. Only the child has a parent, so
        // exactly one id comes back, and it is the profile's.
        var parents = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/parent-service-ids?childServiceIds={Pricing.Id(child)},{Pricing.Id(single)}"));
        // Fetching the profile and the single service together returns two entries, and the entry
        // flagged as a profile must list the child as its first child service.
        var byIds = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/services-by-ids?ids={Pricing.Id(profile)},{Pricing.Id(single)}"));

        Assert.False(childCan.GetBoolean());
        Assert.True(singleCan.GetBoolean());
        Assert.Equal(Pricing.Id(profile), Assert.Single(parents.EnumerateArray()).GetString());
        Assert.Equal(Pricing.Id(child), byIds.EnumerateArray().Single(s => s.GetProperty("isProfile").GetBoolean())
            .GetProperty("childServices")[0].GetProperty("serviceId").GetString());
        Assert.Equal(2, byIds.GetArrayLength());
    }

    [Fact]
    public async Task Updating_a_pathology_service_tells_the_pathology_service()
    {
        // Listens for the pathology-analysis updated event, which this test matches by code rather
        // than by id.
        await using var pathology = await EventQueue.BindAsync("gardenor.lims.adminpanel.EtoModels.Pathology.Services.PathologyAnalysisUpdatedEto");
        var service = await Pricing.ServiceAsync("Pathology", Pricing.Pathology);
        var renamed = "Renamed" + service.GetProperty("name").GetString();
        var code = service.GetProperty("code").GetString()!;

        // The update keeps the existing code and changes the name and the activity. The published
        // event, found by that code, must carry the new name and fromPathology false.
        await AdminpanelApp.ValueAsync(await Client.PutAsJsonAsync($"{Url}/{Pricing.Id(service)}", Pricing.ServiceBody(renamed, Pricing.Pathology, code, isActive: false)));
        var stored = await GetAsync(Pricing.Id(service));

        Assert.Equal(renamed, stored.GetProperty("name").GetString());
        Assert.False(stored.GetProperty("isActive").GetBoolean());
        var eto = await pathology.NextAsync(e => e.GetProperty("code").GetString() == code);
        Assert.Equal(renamed, eto.GetProperty("name").GetString());
        Assert.False(eto.GetProperty("fromPathology").GetBoolean());
    }

    [Fact]
    public async Task Delete_removes_the_service_and_takes_it_off_the_price_lists()
    {
        var service = await Pricing.ServiceAsync("Deleted", Pricing.Laboratory);
        var list = await Pricing.PriceListAsync();
        // A price of 10 puts the service on a newly made price list, so that list's service
        // entries can be checked after the deletion.
        await Pricing.PriceAsync(list, service, 10);

        var deleted = await AdminpanelApp.ReadAsync(await Client.DeleteAsync($"{Url}/{Pricing.Id(service)}"));
        var get = await Client.GetAsync($"{Url}/{Pricing.Id(service)}");
        // Queries the price-list services filtered by that list's id. With its only priced service
        // deleted, totalCount must be 0.
        var prices = await AdminpanelApp.ValueAsync(await Client.GetAsync($"/api/app/main-price-list-service?MainPriceListId={Pricing.Id(list)}"));

        Assert.True(deleted.GetProperty("isSuccess").GetBoolean());
        Assert.Equal(HttpStatusCode.NotFound, get.StatusCode);
        Assert.Equal(0, prices.GetProperty("totalCount").GetInt64());
    }

    [Fact]
    public async Task Missing_fields_are_refused_and_an_unknown_code_is_not_mapped()
    {
        // The code is present, the name is empty, the HIS code is only a space and the type is
        // missing, so the three messages must come back in exactly this order.
        var empty = await Client.PostAsJsonAsync(Url, new { code = "X", name = "", hisCode = " " });
        // A code built from a fresh GUID belongs to no service, so the mapping call answers false
        // instead of failing.
        var unknownCode = await AdminpanelApp.ValueAsync(await Client.PostAsync($"{Url}/try-ensure-external-service-mapping-by-code?code={Pricing.Unique("None")}", null));

        Assert.Equal(HttpStatusCode.BadRequest, empty.StatusCode);
        var messages = (await AdminpanelApp.ReadAsync(empty)).GetProperty("error").GetProperty("validationErrors").EnumerateArray()
            .Select(e => e.GetProperty("message").GetString());
        Assert.Equal(new[] { "Name is required for Service.", "HISCode is required for Service.", "ServiceType is required for Service." }, messages);
        Assert.False(unknownCode.GetBoolean());
    }
}
