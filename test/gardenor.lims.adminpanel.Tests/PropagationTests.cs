/*
 * Creates places, doctors, branches and additional info types over HTTP, changes the source
 * record, then reads the doctor or branch back to check that its copied fields followed. The
 * helpers wrap POST (returning the new id through Pricing.Id) and PUT through
 * AdminpanelApp.ValueAsync. Doctors are built from DoctorTests.Body with a fresh Guid suffix.
 * Every name carries the test's Guid so records from other tests do not clash.
 */
using System.Net.Http.Json;
using System.Text.Json;
using Xunit;

namespace gardenor.lims.adminpanel.Tests;

/// <summary>
/// Renamed places and changed additional info types reach the copies that doctors and branches keep.
/// </summary>
[Collection(AppCollection.Name)]
public class PropagationTests
{
    private readonly HttpClient Client;

    public PropagationTests(AdminpanelApp app)
    {
        Client = app.Client;
    }

    private async Task<string> PostAsync(string url, object body) =>
        Pricing.Id(await AdminpanelApp.ValueAsync(await Client.PostAsJsonAsync(url, body)));

    /// <summary>
    /// The returned value is discarded; the call exists only for the update.
    /// </summary>
    private async Task PutAsync(string url, object body) => await AdminpanelApp.ValueAsync(await Client.PutAsJsonAsync(url, body));

    // A doctor with DoctorTests' body and the given address or additional info; read back by GetDoctorAsync.
    private Task<string> DoctorAsync(object? address = null, object? additionalInfo = null) =>
        PostAsync("/api/app/doctor/doctor", DoctorTests.Body(Guid.NewGuid().ToString("N"), address: address, additionalInfo: additionalInfo));

    private async Task<JsonElement> GetDoctorAsync(string id) => await AdminpanelApp.ValueAsync(await Client.GetAsync($"/api/app/doctor/{id}"));

    private static string Text(JsonElement element, string property) => element.GetProperty(property).GetString()!;

    /// <summary>
    /// Ordered region, city, state, country to match the expected tuples in the tests.
    /// </summary>
    private static (string, string, string, string) Names(JsonElement address) =>
        (Text(address, "regionName"), Text(address, "cityName"), Text(address, "stateName"), Text(address, "countryName"));

    [Fact]
    public async Task Region_and_country_renames_reach_the_doctors_and_branches_in_the_region()
    {
        var s = Guid.NewGuid().ToString("N");
        var countryId = await PostAsync("/api/app/country", new { countryName = "Country" + s });
        // The city and state ids are fresh Guids, not created places; only the region and country
        // are renamed below, so the city and state names must stay as created.
        var regionId = await PostAsync("/api/app/region", new
        {
            regionName = "Region" + s, cityId = Guid.NewGuid(), cityName = "City" + s, stateId = Guid.NewGuid(), stateName = "State" + s,
            countryId, countryName = "Country" + s,
        });
        var names = new { regionName = "Region" + s, cityName = "City" + s, stateName = "State" + s, countryName = "Country" + s };
        // The doctor's address copies the names the region was created with, so any later change
        // must come from the rename.
        var doctorId = await DoctorAsync(address: new { regionId, names.regionName, names.cityName, names.stateName, names.countryName });
        var branchId = await PostAsync("/api/app/branch", new
        {
            name = "Branch" + s, address = "Address", latitude = 30, longitude = 31, activeStatus = true, regionId, names.regionName,
            names.cityName, names.stateName, names.countryName,
        });

        // Both renames happen before anything is read; the expected tuple holds the new region and
        // country names with the old city and state.
        await PutAsync($"/api/app/region/{regionId}", new { regionName = "NewRegion" + s });
        await PutAsync($"/api/app/country/{countryId}", new { countryName = "NewCountry" + s });

        var branch = await AdminpanelApp.ValueAsync(await Client.GetAsync($"/api/app/branch/{branchId}"));
        var expected = ("NewRegion" + s, "City" + s, "State" + s, "NewCountry" + s);
        Assert.Equal(expected, Names((await GetDoctorAsync(doctorId)).GetProperty("address")));
        // The branch holds its copy under "region", while the doctor holds it under "address".
        Assert.Equal(expected, Names(branch.GetProperty("region")));
    }

    [Fact]
    public async Task An_additional_info_type_change_reaches_the_doctors_that_hold_it()
    {
        var name = Pricing.Unique("Type");
        var typeId = await PostAsync("/api/app/additional-info-type", new { name, validationRegex = "^[0-9]+$", doctorObligatoriness = 1 });
        var doctorId = await DoctorAsync(additionalInfo: new[]
        {
            new { additionalInfoTypeId = typeId, additionalInfoTypeName = name, additionalInfoValue = "12", validationRegex = "^[0-9]+$", obligatoriness = 1 },
        });

        // Name, regex and obligatoriness all change; the doctor's stored value "12" should stay,
        // and it also fits the new two-digit pattern.
        await PutAsync($"/api/app/additional-info-type/{typeId}", new { name = "Renamed" + name, validationRegex = "^[0-9]{2}$", doctorObligatoriness = 2 });

        var info = Assert.Single((await GetDoctorAsync(doctorId)).GetProperty("additionalInfo").EnumerateArray());
        // Checks the three copied type fields changed and the doctor's own value was kept.
        Assert.Equal(("Renamed" + name, "^[0-9]{2}$", 2, "12"),
            (Text(info, "additionalInfoTypeName"), Text(info, "validationRegex"), info.GetProperty("obligatoriness").GetInt32(), Text(info, "additionalInfoValue")));
    }
}
