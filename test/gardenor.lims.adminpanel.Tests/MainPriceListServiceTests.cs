/*
 * Tests the priced services of a main price list: creating, reading and editing one service,
 * raising or discounting a whole list by a percentage, and an Excel export and upload round trip
 * built with NPOI. PricesAsync reads a list back as a map from service name to price, and most
 * assertions compare against it. The public static helpers Workbook and UploadAsync build a sheet
 * in the upload layout and post it with a given client. Every test creates its own list, so the
 * counts and prices it checks are its own.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Xunit;

namespace gardenor.lims.adminpanel.Tests;

[Collection(AppCollection.Name)]
public class MainPriceListServiceTests
{
    private const string Url = "/api/app/main-price-list-service";
    private readonly HttpClient Client;
    private readonly Pricing Pricing;

    public MainPriceListServiceTests(AdminpanelApp app)
    {
        Client = app.Client;
        Pricing = new Pricing(app.Client);
    }

    // Each priced service of the list by service name.
    private async Task<Dictionary<string, decimal>> PricesAsync(JsonElement list) =>
        (await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}?MainPriceListId={Pricing.Id(list)}&MaxResultCount=100")))
        .GetProperty("items").EnumerateArray()
        .ToDictionary(i => i.GetProperty("serviceName").GetString()!, i => i.GetProperty("servicePrice").GetDecimal());

    /// <summary>
    /// Throws if "name" is missing; the ! only silences the nullability warning.
    /// </summary>
    private static string Name(JsonElement value) => value.GetProperty("name").GetString()!;

    /// <summary>
    /// Sends the bytes as a multipart part named excelSheet, with an xlsx file name and content
    /// type.
    /// </summary>
    public static async Task<HttpResponseMessage> UploadAsync(HttpClient client, byte[] workbook)
    {
        var file = new ByteArrayContent(workbook);
        file.Headers.ContentType = new("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
        return await client.PostAsync($"{Url}/upload", new MultipartFormDataContent { { file, "excelSheet", "prices.xlsx" } });
    }

    // A workbook whose first sheet holds the header row and then the given rows.
    public static byte[] Workbook(params string[][] rows)
    {
        // The using statement disposes the NPOI workbook once its bytes are written.
        using var workbook = new XSSFWorkbook();
        var sheet = workbook.CreateSheet("Prices");
        // The header is row 0, so the given rows start at index 1, the same index at which export
        // rows are read.
        var all = new[] { new[] { "Main Price List Name", "Service Name", "Service Price", "Service ID" } }.Concat(rows).ToList();
        for (var r = 0; r < all.Count; r++)
        {
            var row = sheet.CreateRow(r);
            for (var c = 0; c < all[r].Length; c++)
            {
                // Every cell, including price and id, is written as a string, for example "20".
                row.CreateCell(c).SetCellValue(all[r][c]);
            }
        }

        using var stream = new MemoryStream();
        workbook.Write(stream);
        // ToArray copies the written bytes out before the stream is disposed.
        return stream.ToArray();
    }

    [Fact]
    public async Task Create_then_get_returns_the_priced_service_with_copies_of_list_and_service()
    {
        var list = await Pricing.PriceListAsync();
        var service = await Pricing.ServiceAsync();

        // A fractional price of 12.5 checks that decimals are kept as sent.
        var id = await Pricing.PriceAsync(list, service, 12.5m);
        var value = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/{id}"));

        Assert.Equal(12.5m, value.GetProperty("servicePrice").GetDecimal());
        Assert.Equal(Name(list), value.GetProperty("mainPriceListName").GetString());
        Assert.Equal(Name(service), value.GetProperty("serviceName").GetString());
        // The copied HIS code is "H" followed by the service's name.
        Assert.Equal("H" + Name(service), value.GetProperty("serviceHISCode").GetString());
        Assert.True(value.GetProperty("taxable").GetBoolean());
    }

    [Fact]
    public async Task Get_list_filters_sorts_by_service_name_and_pages_and_the_select_list_holds_the_services()
    {
        var list = await Pricing.PriceListAsync();
        var services = new List<JsonElement>();
        // The services are priced 30, 10 and 20 in that order, so PriceFrom=15 keeps services[0]
        // and services[2].
        foreach (var price in new[] { 30m, 10m, 20m })
        {
            services.Add(await Pricing.ServiceAsync());
            await Pricing.PriceAsync(list, services[^1], price);
        }

        // Two services match; with service names sorted descending, SkipCount=1 leaves only the
        // alphabetically smaller name.
        var page = await AdminpanelApp.ValueAsync(await Client.GetAsync(
            $"{Url}?MainPriceListId={Pricing.Id(list)}&PriceFrom=15&Sorting=serviceName%20desc&SkipCount=1&MaxResultCount=1"));
        var serviceIds = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/main-price-list-service-select-two-list?mainPriceListId={Pricing.Id(list)}"));

        // OrderDescending followed by Last picks the smaller of the two names, which is the one on
        // the skipped-to page.
        var expected = new[] { services[0], services[2] }.Select(Name).OrderDescending().Last();
        Assert.Equal(2, page.GetProperty("totalCount").GetInt64());
        Assert.Equal(expected, Assert.Single(page.GetProperty("items").EnumerateArray()).GetProperty("serviceName").GetString());
        // Both sides are sorted, so the select list's order does not matter; it holds all three
        // services even though one is priced below 15.
        Assert.Equal(services.Select(Pricing.Id).Order(), serviceIds.EnumerateArray().Select(i => i.GetString()!).Order());
    }

    [Fact]
    public async Task Update_price_raise_discount_and_delete_change_the_list()
    {
        var list = await Pricing.PriceListAsync();
        var (first, second) = (await Pricing.ServiceAsync(), await Pricing.ServiceAsync());
        var firstId = await Pricing.PriceAsync(list, first, 100);
        var secondId = await Pricing.PriceAsync(list, second, 50);

        // Each edit is followed by a read, so the prices are captured after every step.
        await AdminpanelApp.ReadAsync(await Client.PutAsync($"{Url}/{firstId}/service-price?newPrice=200", null));
        var updated = await PricesAsync(list);
        // A 10% raise turns 200 and 50 into 220 and 55.
        await AdminpanelApp.ReadAsync(await Client.PostAsync($"{Url}/{Pricing.Id(list)}/raise-main-price-list-services-price?raisePercentage=10", null));
        var raised = await PricesAsync(list);
        // A 50% discount halves 220 and 55 to 110 and 27.5.
        await AdminpanelApp.ReadAsync(await Client.PostAsync($"{Url}/{Pricing.Id(list)}/discount-main-price-list-services-price?discountPercentage=50", null));
        var discounted = await PricesAsync(list);
        await AdminpanelApp.ReadAsync(await Client.DeleteAsync($"{Url}/{secondId}"));
        var left = await PricesAsync(list);

        Assert.Equal((200m, 50m), (updated[Name(first)], updated[Name(second)]));
        Assert.Equal((220m, 55m), (raised[Name(first)], raised[Name(second)]));
        Assert.Equal((110m, 27.5m), (discounted[Name(first)], discounted[Name(second)]));
        Assert.Equal(Name(first), Assert.Single(left).Key);
    }

    [Fact]
    public async Task A_service_already_on_the_list_is_refused()
    {
        var list = await Pricing.PriceListAsync();
        var service = await Pricing.ServiceAsync();
        await Pricing.PriceAsync(list, service, 10);

        var again = await AdminpanelApp.ReadAsync(await Client.PostAsJsonAsync(Url,
            new { mainPriceListId = Pricing.Id(list), serviceId = Pricing.Id(service), servicePrice = 20 }));

        // The error message quotes the duplicated service by name.
        Assert.Equal($"Main price list service with Service: {Name(service)} already exists.", again.GetProperty("errors")[0].GetProperty("message").GetString());
        // The original price of 10 stays; the refused 20 was not applied.
        Assert.Equal(10m, (await PricesAsync(list))[Name(service)]);
    }

    [Fact]
    public async Task Export_writes_the_list_s_prices_and_a_sheet_of_every_service()
    {
        var list = await Pricing.PriceListAsync();
        var service = await Pricing.ServiceAsync();
        await Pricing.PriceAsync(list, service, 42);

        var response = await Client.PostAsJsonAsync($"{Url}/export", new { mainPriceListId = Pricing.Id(list) });
        // The export response body is read directly as an xlsx workbook.
        using var workbook = new XSSFWorkbook(await response.Content.ReadAsStreamAsync());

        // Row 1 is the first data row after the header.
        var row = workbook.GetSheetAt(0).GetRow(1);
        // The exported price is a numeric cell, so it is compared as the double 42d.
        Assert.Equal((Name(list), Name(service), 42d), (row.GetCell(0).StringCellValue, row.GetCell(1).StringCellValue, row.GetCell(2).NumericCellValue));
        var services = workbook.GetSheet("Services");
        // Range(1, LastRowNum) skips header row 0 and covers every row up to the last one.
        Assert.Contains(Enumerable.Range(1, services.LastRowNum).Select(services.GetRow),
            r => r.GetCell(0).StringCellValue == Name(service) && r.GetCell(1).StringCellValue == Pricing.Id(service));
    }

    [Fact]
    public async Task An_edited_export_uploaded_changes_prices_and_adds_services()
    {
        var list = await Pricing.PriceListAsync();
        var (priced, added) = (await Pricing.ServiceAsync(), await Pricing.ServiceAsync());
        await Pricing.PriceAsync(list, priced, 10);
        var response = await Client.PostAsJsonAsync($"{Url}/export", new { mainPriceListId = Pricing.Id(list) });

        // As a spreadsheet program does: the user edits the sheet and the lookups are worked out.
        using var workbook = new XSSFWorkbook(await response.Content.ReadAsStreamAsync());
        var sheet = workbook.GetSheetAt(0);
        // Replaces the exported price of 10 with 15.5.
        sheet.GetRow(1).GetCell(2).SetCellValue(15.5);
        // The export already contains row 2, since it is used as returned rather than created.
        var newRow = sheet.GetRow(2);
        newRow.CreateCell(0).SetCellValue(Name(list));
        newRow.CreateCell(1).SetCellValue(Name(added));
        newRow.CreateCell(2).SetCellValue(7);
        // Without this step, formula cells would still hold the values cached at export when the
        // server reads them.
        XSSFFormulaEvaluator.EvaluateAllFormulaCells(workbook);
        using var edited = new MemoryStream();
        workbook.Write(edited);

        var result = await AdminpanelApp.ReadAsync(await UploadAsync(Client, edited.ToArray()));
        var prices = await PricesAsync(list);

        Assert.True(result.GetProperty("isSuccess").GetBoolean(), result.ToString());
        // The edited price replaces 10, and the added service gets 7.
        Assert.Equal((15.5m, 7m), (prices[Name(priced)], prices[Name(added)]));
    }

    [Fact]
    public async Task An_export_that_fails_leaves_the_page_size_cap_in_place()
    {
        var list = await Pricing.PriceListAsync();

        // Sorting by an unknown column makes the export fail.
        var export = await Client.PostAsJsonAsync($"{Url}/export", new { mainPriceListId = Pricing.Id(list), sorting = "unknownColumn" });
        // A MaxResultCount of 1001 must still be refused after the failed export.
        var page = await Client.GetAsync($"{Url}?MainPriceListId={Pricing.Id(list)}&MaxResultCount=1001");

        Assert.False(export.IsSuccessStatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, page.StatusCode);
    }

    [Fact]
    public async Task A_service_added_by_upload_keeps_its_printable_profile_and_active_flags()
    {
        var list = await Pricing.PriceListAsync();
        var name = Pricing.Unique("Printable");
        // The service is created directly with isPrintable true, so the upload's copy of that flag
        // can be checked.
        var service = await AdminpanelApp.ValueAsync(await Client.PostAsJsonAsync("/api/app/service-service",
            new { code = "C" + name, hisCode = "H" + name, name, serviceType = Pricing.External, isActive = true, isPrintable = true }));

        var result = await AdminpanelApp.ReadAsync(await UploadAsync(Client, Workbook(new[] { Name(list), name, "20", Pricing.Id(service) })));
        var item = Assert.Single((await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}?MainPriceListId={Pricing.Id(list)}")))
            .GetProperty("items").EnumerateArray());

        Assert.True(result.GetProperty("isSuccess").GetBoolean(), result.ToString());
        // The priced service keeps printable and active as true and profile as false.
        Assert.Equal((true, false, true), (item.GetProperty("isPrintable").GetBoolean(), item.GetProperty("isProfile").GetBoolean(), item.GetProperty("isActive").GetBoolean()));
    }

    [Fact]
    public async Task An_upload_naming_two_lists_an_unknown_list_a_service_without_id_or_a_service_twice_is_refused()
    {
        var list = await Pricing.PriceListAsync();
        var (service, other) = (await Pricing.ServiceAsync(), await Pricing.ServiceAsync());
        await Pricing.PriceAsync(list, service, 10);
        var unknown = Pricing.Unique("Unknown");
        var otherRow = new[] { Name(list), Name(other), "20", Pricing.Id(other) };

        // One sheet whose two rows name different price lists.
        var twoLists = await AdminpanelApp.ReadAsync(await UploadAsync(Client, Workbook(
            new[] { Name(list), Name(service), "20", Pricing.Id(service) }, new[] { "Other", Name(service), "20", Pricing.Id(service) })));
        var unknownList = await AdminpanelApp.ReadAsync(await UploadAsync(Client, Workbook(new[] { unknown, Name(service), "20", Pricing.Id(service) })));
        // "#N/A" in the id column is how a failed lookup shows in a spreadsheet; it gets an error
        // status.
        var noId = await UploadAsync(Client, Workbook(new[] { Name(list), Name(service), "20", "#N/A" }));
        // The same row twice gets status 403 with a message about the repeated service.
        var twice = await UploadAsync(Client, Workbook(otherRow, otherRow));

        Assert.True(twoLists.GetProperty("isFailed").GetBoolean());
        Assert.Equal($"Main price list with Name: {unknown} was not found.", unknownList.GetProperty("errors")[0].GetProperty("message").GetString());
        Assert.False(noId.IsSuccessStatusCode);
        Assert.Contains("does not match any existing service", await noId.Content.ReadAsStringAsync());
        Assert.Equal(HttpStatusCode.Forbidden, twice.StatusCode);
        Assert.Contains("same service more than once", await twice.Content.ReadAsStringAsync());
        // After all four refused uploads, the list still has only its original price of 10.
        Assert.Equal(10m, Assert.Single(await PricesAsync(list)).Value);
    }
}
