/*
 * Drives the coverage plan endpoints through the shared test client and checks the JSON answers
 * and, in two places, database rows read with TestDatabase. Most tests start from PlanAsync, which
 * prices one new service at 200 on a fresh list and builds a plan over it, so every expected price
 * can be worked out by hand. Pricing returns a plan's prices keyed by service name, as tuples
 * whose last item is the list name. Export tests read the downloaded bytes as an NPOI workbook,
 * edit cells in place and pass the same workbook to UploadAsync, so each upload starts from the
 * server's own layout and changes only the cells a test sets.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using NPOI.XSSF.UserModel;
using Xunit;

namespace gardenor.lims.adminpanel.Tests;

/// <summary>
/// Coverage plans over HTTP: made from main price lists, edited, exported to Excel and, when locked,
/// priced from an edited sheet.
/// </summary>
[Collection(AppCollection.Name)]
public class CoveragePlanTests
{
    /// <summary>
    /// Every endpoint below is reached by appending an id, an action name or a query string to this
    /// route.
    /// </summary>
    private const string Url = "/api/app/coverage-plan";
    private readonly HttpClient Client;
    /// <summary>
    /// Built over the same client as Client, so the lists, services, prices and plans it makes are
    /// the ones the tests then query.
    /// </summary>
    private readonly Pricing Pricing;

    public CoveragePlanTests(AdminpanelApp app)
    {
        Client = app.Client;
        Pricing = new Pricing(app.Client);
    }

    /// <summary>
    /// Throws if the element has no name property; service names are also the keys of the price
    /// dictionaries, so this is used to index them.
    /// </summary>
    private static string Name(JsonElement value) => value.GetProperty("name").GetString()!;

    /// <summary>
    /// Unwraps the answer with AdminpanelApp.ValueAsync; paths passed in begin with a slash or a
    /// question mark because they are appended straight to Url.
    /// </summary>
    private async Task<JsonElement> GetAsync(string path) => await AdminpanelApp.ValueAsync(await Client.GetAsync(Url + path));

    // A list with a service priced 200, and a plan taking it with the discount and coverage.
    private async Task<(JsonElement List, JsonElement Service, Guid Plan)> PlanAsync(decimal discount = 10, decimal coverage = 80, bool locked = false)
    {
        var list = await Pricing.PriceListAsync();
        var service = await Pricing.ServiceAsync();
        // With the default discount 10 and coverage 80 this price gives 200 × 0.9 = 180, of which
        // 80 % (144) is covered and 36 is left to the patient.
        await Pricing.PriceAsync(list, service, 200);
        // The tuple makes the list, with its two percentages, the plan's parent; locked is passed
        // on as lockSynchronization, which the export and upload tests rely on.
        return (list, service, await Pricing.CoveragePlanAsync((list, discount, coverage), lockSynchronization: locked));
    }

    private async Task<XSSFWorkbook> ExportAsync(Guid plan)
    {
        // Posting with no body asks for the plan's Excel file; the status check fails the test
        // here rather than letting NPOI fail on an error body.
        var download = await Client.PostAsync($"{Url}/{plan}/export-coverage-plan", null);
        Assert.Equal(HttpStatusCode.OK, download.StatusCode);
        // The workbook is built over an in-memory copy of the bytes, so tests can edit its cells
        // and hand it straight to UploadAsync.
        return new XSSFWorkbook(new MemoryStream(await download.Content.ReadAsByteArrayAsync()));
    }

    // The sheet as the user saves it from Excel, which works out the hidden service id column.
    private async Task<HttpResponseMessage> UploadAsync(XSSFWorkbook workbook)
    {
        // Evaluating stores each formula's current result in its cell, as saving in Excel would,
        // so the uploaded file carries computed values rather than bare formulas.
        XSSFFormulaEvaluator.EvaluateAllFormulaCells(workbook);
        using var stream = new MemoryStream();
        workbook.Write(stream, leaveOpen: true);
        // The file goes up as the multipart part named excelSheet with the file name plan.xlsx.
        var form = new MultipartFormDataContent { { new ByteArrayContent(stream.ToArray()), "excelSheet", "plan.xlsx" } };
        return await Client.PostAsync($"{Url}/upload", form);
    }

    [Fact]
    public async Task A_plan_created_from_a_main_price_list_has_its_priced_services_at_its_branch()
    {
        var (list, service, plan) = await PlanAsync();

        var value = await GetAsync($"/{plan}");
        // The plan is made with allowed branches; the first one's id is used to read that branch's
        // row directly.
        var branch = value.GetProperty("allowedBranches")[0].GetProperty("branchId").GetGuid();
        // The branch keeps its plans in a text column, so the check below is a substring match on
        // the plan id.
        var branchPlans = (string)(await TestDatabase.QueryAsync("""select "CoveragePlans" from "Branches" where "Id" = @id""", ("id", branch)))[0]["CoveragePlans"];

        // Traced from 200: 10 % off gives 180, 80 % of 180 is 144, the patient pays 36, and the
        // fourth item is the name of the list the price came from.
        Assert.Equal((180m, 144m, 36m, Name(list)), (await Pricing.CoveragePlanPricesAsync(plan))[Name(service)]);
        // The parent link still points at the main list the plan was made from.
        Assert.Equal(Pricing.Id(list), value.GetProperty("parentCoveragePlan").GetProperty("priceListId").GetString());
        Assert.Contains(plan.ToString(), branchPlans);
    }

    [Fact]
    public async Task An_update_with_new_percentages_and_name_reprices_and_renames_its_services()
    {
        var (_, service, plan) = await PlanAsync();
        // The update form is sent back as a dictionary, so only the name and the parent
        // percentages change and every other field goes back as fetched.
        var form = (await GetAsync($"/{plan}/for-update")).Deserialize<Dictionary<string, object>>()!;
        var renamed = Pricing.Unique("Renamed");
        form["name"] = renamed;
        // Nested values come back as JsonElement, hence the cast to read the list id; discount 0
        // and coverage 50 should give 200, 100, 100.
        form["parentCoveragePlan"] = new { priceListId = ((JsonElement)form["parentCoveragePlan"]).GetProperty("priceListId").GetGuid(), discountPercentage = 0, coveragePercentage = 50 };

        var updated = await AdminpanelApp.ValueAsync(await Client.PutAsJsonAsync($"{Url}/{plan}", form));
        // Single asserts the plan has exactly one service row, and the plan name copied into it
        // must follow the rename.
        var row = (await TestDatabase.QueryAsync("""select "CoveragePlan_Name" from "CoveragePlanServices" where "CoveragePlan_Id" = @id""", ("id", plan))).Single();

        Assert.Equal(renamed, Name(updated));
        // The with expression blanks the list name, so only the three amounts are compared.
        Assert.Equal((200m, 100m, 100m, (string?)null), (await Pricing.CoveragePlanPricesAsync(plan))[Name(service)] with { List = null });
        Assert.Equal(renamed, row["CoveragePlan_Name"]);
    }

    [Fact]
    public async Task A_locked_plan_s_new_percentages_apply_to_its_price_before_the_old_discount()
    {
        var (_, service, plan) = await PlanAsync(locked: true);
        var form = (await GetAsync($"/{plan}/for-update")).Deserialize<Dictionary<string, object>>()!;
        // The list id is read once, because each pass below replaces the parentCoveragePlan entry
        // with an anonymous object.
        var listId = ((JsonElement)form["parentCoveragePlan"]).GetProperty("priceListId").GetGuid();
        var prices = new List<(decimal, decimal, decimal, string?)>();

        // Two updates in turn on a base of 200: 10 % off gives 180 split 90/90, then 20 % off
        // gives 160 split 80/80; had the second discount been taken from 180 the price would be
        // 144, so the second entry shows each discount is taken from the 200.
        foreach (var (discount, coverage) in new[] { (10, 50), (20, 50) })
        {
            form["parentCoveragePlan"] = new { priceListId = listId, discountPercentage = discount, coveragePercentage = coverage };
            await AdminpanelApp.ValueAsync(await Client.PutAsJsonAsync($"{Url}/{plan}", form));
            prices.Add((await Pricing.CoveragePlanPricesAsync(plan))[Name(service)] with { List = null });
        }

        Assert.Equal(new (decimal, decimal, decimal, string?)[] { (180m, 90m, 90m, null), (160m, 80m, 80m, null) }, prices);
    }

    [Fact]
    public async Task A_locked_plan_s_export_downloads_its_prices_and_an_edited_upload_changes_them()
    {
        var (_, service, plan) = await PlanAsync(locked: true);
        var workbook = await ExportAsync(plan);
        // Row 0 holds headers and row 1 the one service, with its name in column 3, the patient
        // share in column 4 and the covered share in column 5.
        var row = workbook.GetSheetAt(0).GetRow(1);
        var exported = (row.GetCell(3).StringCellValue, row.GetCell(4).StringCellValue, row.GetCell(5).StringCellValue);
        // Cells are written as text, the same type they are read as above.
        row.GetCell(4).SetCellValue("50");
        row.GetCell(5).SetCellValue("150");

        var upload = await AdminpanelApp.ReadAsync(await UploadAsync(workbook));

        // Amounts are parsed and rounded to whole numbers so the check does not depend on how many
        // decimals the export writes; 36 and 144 are the default plan's shares.
        Assert.Equal((Name(service), "36", "144"), (exported.Item1, decimal.Parse(exported.Item2).ToString("0"), decimal.Parse(exported.Item3).ToString("0")));
        Assert.True(upload.GetProperty("isSuccess").GetBoolean());
        // Patient 50 and covered 150 make the price their sum, 200, with no discount left in it.
        Assert.Equal((200m, 150m, 50m, (string?)null), (await Pricing.CoveragePlanPricesAsync(plan))[Name(service)] with { List = null });
    }

    [Fact]
    public async Task An_upload_naming_an_unknown_plan_or_service_is_refused_and_changes_nothing()
    {
        var (_, service, plan) = await PlanAsync(locked: true);
        var workbook = await ExportAsync(plan);
        var row = workbook.GetSheetAt(0).GetRow(1);
        // Column 1 names the plan; both it and the service name are set to names that match
        // nothing, and column 4 is changed so that an accepted upload would show.
        row.GetCell(1).SetCellValue("Unknown plan");
        row.GetCell(3).SetCellValue("Unknown service");
        row.GetCell(4).SetCellValue("1");

        var upload = await UploadAsync(workbook);

        // The refusal is a 403 whose message names the unknown plan and the ServiceName column.
        Assert.Equal(HttpStatusCode.Forbidden, upload.StatusCode);
        var message = (await AdminpanelApp.ReadAsync(upload)).GetProperty("error").GetProperty("message").GetString()!;
        Assert.Contains("Unknown plan", message);
        Assert.Contains("ServiceName", message);
        // The patient share is still the exported 36, so nothing from the rejected sheet was
        // stored.
        Assert.Equal(36m, (await Pricing.CoveragePlanPricesAsync(plan))[Name(service)].Patient);
    }

    [Fact]
    public async Task An_upload_changes_the_plan_of_the_sheet_s_provider_when_another_provider_has_one_of_that_name()
    {
        var (list, service, other) = await PlanAsync(locked: true);
        var name = Name(await GetAsync($"/{other}"));
        var provider = await Pricing.InsuranceProviderAsync();
        // Same list, percentages and name as other but under a new provider, so only the provider
        // tells the two plans apart.
        var plan = await Pricing.CoveragePlanAsync((list, 10, 80), lockSynchronization: true, providerId: Pricing.Id(provider), name: name);
        var workbook = await ExportAsync(plan);
        workbook.GetSheetAt(0).GetRow(1).GetCell(4).SetCellValue("50");
        workbook.GetSheetAt(0).GetRow(1).GetCell(5).SetCellValue("150");

        var upload = await AdminpanelApp.ReadAsync(await UploadAsync(workbook));

        Assert.True(upload.GetProperty("isSuccess").GetBoolean());
        Assert.Equal((200m, 150m, 50m, (string?)null), (await Pricing.CoveragePlanPricesAsync(plan))[Name(service)] with { List = null });
        // other keeps the 180, 144, 36 it was made with, so the upload changed only the plan under
        // the sheet's provider.
        Assert.Equal((180m, 144m, 36m, Name(list)), (await Pricing.CoveragePlanPricesAsync(other))[Name(service)]);
    }

    [Fact]
    public async Task A_lookup_by_a_name_no_plan_has_answers_a_failed_result()
    {
        // The name is made unique so no plan has it; the answer is a result body read with
        // ReadAsync, not a 404.
        var byName = await AdminpanelApp.ReadAsync(await Client.GetAsync($"{Url}/coverage-plan-by-name?name={Pricing.Unique("Unknown")}"));

        Assert.True(byName.GetProperty("isFailed").GetBoolean());
    }

    [Fact]
    public async Task An_unlocked_plan_s_export_has_a_sheet_for_each_price_list()
    {
        var (parent, complementary) = (await Pricing.PriceListAsync(), await Pricing.PriceListAsync());
        var (first, second) = (await Pricing.ServiceAsync(), await Pricing.ServiceAsync());
        await Pricing.PriceAsync(parent, first, 100);
        await Pricing.PriceAsync(complementary, second, 100);
        // Each tuple is a list with discount 0 and coverage 50; the second list is the
        // complementary one.
        var plan = await Pricing.CoveragePlanAsync((parent, 0, 50), (complementary, 0, 50));

        var workbook = await ExportAsync(plan);

        // One sheet per list plus a third, which this test does not inspect.
        Assert.Equal(3, workbook.NumberOfSheets);
        // In these sheets the service name sits in column 5, not in column 3 as in a locked plan's
        // sheet.
        Assert.Equal(Name(first), workbook.GetSheetAt(0).GetRow(1).GetCell(5).StringCellValue);
        Assert.Equal(Name(second), workbook.GetSheetAt(1).GetRow(1).GetCell(5).StringCellValue);
    }

    [Fact]
    public async Task Activation_toggle_delete_and_delete_many_remove_plans_with_their_prices()
    {
        var (_, _, plan) = await PlanAsync();
        var (_, _, second) = await PlanAsync();
        var (_, _, third) = await PlanAsync();

        // The plan is switched off before it is deleted, so deletion is also checked on an
        // inactive plan.
        var inactive = await AdminpanelApp.ValueAsync(await Client.PostAsync($"{Url}/{plan}/toggle-coverage-plan-activation?isActive=false", null));
        await AdminpanelApp.ReadAsync(await Client.DeleteAsync($"{Url}/{plan}"));
        // Delete many takes the ids as one comma-separated query value.
        var deletedMany = await AdminpanelApp.ReadAsync(await Client.DeleteAsync($"{Url}/many?ids={second},{third}"));

        Assert.False(inactive.GetProperty("active").GetBoolean());
        Assert.True(deletedMany.GetProperty("isSuccess").GetBoolean());
        // Each plan is gone by id and has no prices left, whichever endpoint removed it.
        foreach (var id in new[] { plan, second, third })
        {
            Assert.Equal(HttpStatusCode.NotFound, (await Client.GetAsync($"{Url}/{id}")).StatusCode);
            Assert.Empty(await Pricing.CoveragePlanPricesAsync(id));
        }
    }

    [Fact]
    public async Task Lookups_find_plans_by_name_provider_and_term_and_list_them_and_their_branches()
    {
        var (_, _, plan) = await PlanAsync();
        var value = await GetAsync($"/{plan}");
        var (name, providerId) = (Name(value), value.GetProperty("insuranceProvider").GetProperty("id").GetString());

        var byName = await GetAsync($"/coverage-plan-by-name?name={name}");
        var byProvider = await GetAsync($"/coverage-plans-select-two-list-by-provider-id?providerId={providerId}");
        // The term is upper-cased, so a single match shows the name search ignores case.
        var byTerm = await GetAsync($"/coverage-plan-names-for-auto-complete?term={name.ToUpperInvariant()}");
        var byProviderAndTerm = await GetAsync($"/coverage-plans-select-two-list-by-provider-id-for-auto-complete?providerId={providerId}&term={name}");
        // The paged list filtered by both name and provider finds just this plan.
        var page = await GetAsync($"?Name={name}&ProviderId={providerId}");
        var branches = await GetAsync($"/coverage-plan-branches?coveragePlanId={plan}");

        Assert.Equal(plan.ToString(), Pricing.Id(byName));
        Assert.Contains(byProvider.EnumerateArray(), o => o.GetProperty("id").GetString() == plan.ToString());
        Assert.Equal(1, byTerm.GetProperty("totalCount").GetInt32());
        Assert.Equal(plan.ToString(), byProviderAndTerm[0].GetProperty("id").GetString());
        Assert.Equal(1, page.GetProperty("totalCount").GetInt64());
        Assert.Equal(value.GetProperty("allowedBranches")[0].GetProperty("branchId").GetString(), branches[0].GetProperty("branchId").GetString());
    }

    [Fact]
    public async Task A_plan_without_a_code_is_kept_with_its_priced_services_branches_and_log()
    {
        var list = await Pricing.PriceListAsync();
        var service = await Pricing.ServiceAsync();
        await Pricing.PriceAsync(list, service, 200);

        // withCode: false makes a plan with no code; discount 0 and coverage 50 on 200 give 200,
        // 100, 100.
        var plan = await Pricing.CoveragePlanAsync((list, 0, 50), withCode: false);
        var added = await Pricing.ServiceAsync();
        // A second service is added straight to the plan with amounts that add up (60 + 40 = 100);
        // the checks below still read the first service's prices.
        await AdminpanelApp.ValueAsync(await Client.PostAsJsonAsync("/api/app/coverage-plan-service", new
        {
            coveragePlanId = plan, serviceId = Pricing.Id(added), servicePrice = 100, insuranceCoveragePrice = 60,
            insuranceCoveragePercentage = 60, patientPrice = 40, patientPercentage = 40, refundablePercentage = 100,
        }));
        var value = await GetAsync($"/{plan}");
        var log = await GetAsync($"/coverage-plan-log-list?CoveragePlanId={plan}");

        Assert.Equal(JsonValueKind.Null, value.GetProperty("code").ValueKind);
        Assert.Equal(JsonValueKind.Null, value.GetProperty("allowedBranches")[0].GetProperty("coveragePlanCode").ValueKind);
        Assert.Equal((200m, 100m, 100m, Name(list)), (await Pricing.CoveragePlanPricesAsync(plan))[Name(service)]);
        // Exactly one log entry exists, and its plan code is null too.
        Assert.Equal(JsonValueKind.Null, Assert.Single(log.GetProperty("items").EnumerateArray()).GetProperty("coveragePlanCode").ValueKind);
    }

    [Fact]
    public async Task A_plan_without_name_or_branches_with_a_coverage_over_100_or_a_last_complementary_list_without_a_complementary_one_is_refused()
    {
        var list = Pricing.Id(await Pricing.PriceListAsync());
        // Zero percentages are valid, so the third request can only fail for its order of lists.
        var priceList = new { priceListId = list, discountPercentage = 0, coveragePercentage = 0 };

        // Empty name and no branches: the 400 below carries two validation errors, one for each.
        var empty = await Client.PostAsJsonAsync(Url, new { name = "", branchIds = Array.Empty<Guid>(), providerId = Guid.NewGuid(), currencyId = Guid.NewGuid() });
        // Coverage 120 is above 100 and is refused with 400 although name, branch, provider and
        // currency are all given.
        var over = await Client.PostAsJsonAsync(Url, new
        {
            name = "Plan", branchIds = new[] { Guid.NewGuid() }, providerId = Guid.NewGuid(), currencyId = Guid.NewGuid(),
            parentCoveragePlan = new { priceListId = list, discountPercentage = 0, coveragePercentage = 120 },
        });
        // A last complementary list with no complementary list before it; the body reports
        // isFailed rather than a validation error.
        var unordered = await AdminpanelApp.ReadAsync(await Client.PostAsJsonAsync(Url, new
        {
            name = "Plan", branchIds = new[] { Guid.NewGuid() }, providerId = Guid.NewGuid(), currencyId = Guid.NewGuid(),
            parentCoveragePlan = priceList, lastComplementaryCoveragePlan = priceList,
        }));

        Assert.Equal(HttpStatusCode.BadRequest, empty.StatusCode);
        Assert.Equal(2, (await AdminpanelApp.ReadAsync(empty)).GetProperty("error").GetProperty("validationErrors").GetArrayLength());
        Assert.Equal(HttpStatusCode.BadRequest, over.StatusCode);
        Assert.True(unordered.GetProperty("isFailed").GetBoolean());
    }
}
