/*
 * Drives the running program over HTTP with the shared client of the AdminpanelApp collection
 * fixture: it creates additional info types and values through the REST endpoints, then reads them
 * back by id, in filtered pages and in select lists. Every read goes through
 * AdminpanelApp.ValueAsync, so a call whose ResultDto is not successful fails the test with the
 * response body as its message. All tests share one database, so names and record ids are made
 * unique with fresh Guids, and global lists are checked with Contains instead of exact counts.
 */
using System.Net;
using System.Net.Http.Json;
using Xunit;

namespace gardenor.lims.adminpanel.Tests;

/// <summary>
/// Additional info types and the values that records hold of them.
/// </summary>
[Collection(AppCollection.Name)]
public class AdditionalInfoTests
{
    private const string TypeUrl = "/api/app/additional-info-type";

    private const string ValueUrl = "/api/app/additional-info";

    private readonly HttpClient Client;

    public AdditionalInfoTests(AdminpanelApp app)
    {
        Client = app.Client;
    }

    /// <summary>
    /// The three obligatoriness values differ so that each kind of record can be told apart in a
    /// response: the doctor one, 3, is read back in the first test. The default regex accepts
    /// digits only, which matches the values "12", "34" and "56" used below.
    /// </summary>
    private static object TypeBody(string name, string validationRegex = "^[0-9]+$") => new
    {
        name, validationRegex, userObligatoriness = 1, patientObligatoriness = 2, doctorObligatoriness = 3,
    };

    private async Task<(string Id, string Name)> CreateTypeAsync(string? name = null)
    {
        // The "N" format gives 32 hex digits without hyphens, so each call makes a name that no
        // earlier run or other test has used.
        name ??= "Type" + Guid.NewGuid().ToString("N");
        var value = await AdminpanelApp.ValueAsync(await Client.PostAsJsonAsync(TypeUrl, TypeBody(name)));
        return (value.GetProperty("id").GetString()!, name);
    }

    /// <summary>
    /// A value is tied to a record by entityType "D" plus entityTypeId. It repeats the type's name
    /// and regex, and obligatoriness 3 equals the type's doctorObligatoriness.
    /// </summary>
    private async Task<string> CreateValueAsync((string Id, string Name) type, Guid entityTypeId, string value) =>
        (await AdminpanelApp.ValueAsync(await Client.PostAsJsonAsync(ValueUrl, new
        {
            additionalInfoValue = value, entityType = "D", entityTypeId, additionalInfoTypeId = type.Id,
            additionalInfoTypeName = type.Name, validationRegex = "^[0-9]+$", obligatoriness = 3,
        }))).GetProperty("id").GetString()!;

    [Fact]
    public async Task Types_are_read_back_listed_and_offered_for_a_kind_of_record()
    {
        // Both types share this unique prefix, so the Name filter below matches exactly these two
        // rows.
        var prefix = "List" + Guid.NewGuid().ToString("N");
        var a = await CreateTypeAsync(prefix + "a");
        await CreateTypeAsync(prefix + "b");

        var value = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{TypeUrl}/{a.Id}"));
        // With Sorting=name desc and MaxResultCount=1, the page holds only prefix+"b", because "b"
        // sorts before "a" in descending order, while totalCount still counts both matches, 2.
        var page = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{TypeUrl}?Name={prefix}&Sorting=name%20desc&MaxResultCount=1"));
        var options = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{TypeUrl}/additional-info-types-select-two-list?entityType=D"));
        var types = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{TypeUrl}/additional-info-types-list?entityType=D"));

        Assert.Equal("^[0-9]+$", value.GetProperty("validationRegex").GetString());
        Assert.Equal(3, value.GetProperty("doctorObligatoriness").GetInt32());
        Assert.Equal(2, page.GetProperty("totalCount").GetInt64());
        Assert.Equal(prefix + "b", Assert.Single(page.GetProperty("items").EnumerateArray()).GetProperty("name").GetString());
        Assert.Contains(options.EnumerateArray(), o => o.GetProperty("id").GetString() == a.Id && o.GetProperty("text").GetString() == a.Name);
        Assert.Contains(types.EnumerateArray(), t => t.GetProperty("id").GetString() == a.Id);
    }

    [Fact]
    public async Task A_type_needs_a_name()
    {
        var type = await CreateTypeAsync();

        // The update targets a type that exists, so its 400 can only come from the empty name and
        // not from a missing id.
        var empty = await Client.PostAsJsonAsync(TypeUrl, TypeBody(""));
        var emptyUpdate = await Client.PutAsJsonAsync($"{TypeUrl}/{type.Id}", TypeBody(""));

        Assert.Equal(HttpStatusCode.BadRequest, empty.StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, emptyUpdate.StatusCode);
    }

    [Fact]
    public async Task Values_are_read_back_and_listed_by_the_record_that_holds_them()
    {
        var type = await CreateTypeAsync();
        var doctorId = Guid.NewGuid();
        // Two values belong to doctorId and a third to another record, so the EntityTypeId filter
        // must leave out "56".
        var first = await CreateValueAsync(type, doctorId, "12");
        await CreateValueAsync(type, doctorId, "34");
        await CreateValueAsync(type, Guid.NewGuid(), "56");

        var value = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{ValueUrl}/{first}"));
        // Sorting by additionalInfoValue ascending fixes the order that is asserted below: "12",
        // then "34".
        var page = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{ValueUrl}?EntityTypeId={doctorId}&Sorting=additionalInfoValue"));
        var options = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{ValueUrl}/additional-info-select-two-list"));

        Assert.Equal(type.Name, value.GetProperty("additionalInfoTypeName").GetString());
        Assert.Equal(doctorId, value.GetProperty("entityTypeId").GetGuid());
        Assert.Equal(new[] { "12", "34" }, page.GetProperty("items").EnumerateArray().Select(v => v.GetProperty("additionalInfoValue").GetString()));
        Assert.Contains(options.EnumerateArray(), o => o.GetProperty("id").GetString() == first && o.GetProperty("text").GetString() == "12");
    }

    [Fact]
    public async Task A_type_change_reaches_its_values_with_the_obligatoriness_for_their_kind_of_record()
    {
        var type = await CreateTypeAsync();
        var valueId = await CreateValueAsync(type, Guid.NewGuid(), "12");

        // The body sends only the name, the regex and doctorObligatoriness, and leaves out the
        // user and patient values.
        await AdminpanelApp.ValueAsync(await Client.PutAsJsonAsync($"{TypeUrl}/{type.Id}", new
        {
            name = "Renamed" + type.Name, validationRegex = "^[0-9]{2}$", doctorObligatoriness = 2,
        }));

        var value = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{ValueUrl}/{valueId}"));
        Assert.Equal("Renamed" + type.Name, value.GetProperty("additionalInfoTypeName").GetString());
        Assert.Equal("^[0-9]{2}$", value.GetProperty("validationRegex").GetString());
        // The value was created for entity type "D", so it takes the new doctorObligatoriness, 2,
        // in place of its old 3. The new name and regex are copied to it as well.
        Assert.Equal(2, value.GetProperty("obligatoriness").GetInt32());
    }
}
