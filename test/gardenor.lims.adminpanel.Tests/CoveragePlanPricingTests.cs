/*
 * Each test builds its own price list, plans and services through the Pricing helper, changes the
 * list or service over the API, and reads each plan's prices back keyed by service name.
 * CoveragePlanPricesAsync returns price, covered part, patient part and list name, and the
 * expected numbers follow from the plan's discount and coverage. Some checks read plan rows
 * straight from the database through CoveragePlanRowAsync or TestDatabase. Unique names keep one
 * test's rows apart from another's.
 */
using System.Net.Http.Json;
using System.Text.Json;
using Xunit;

namespace gardenor.lims.adminpanel.Tests;

/// <summary>
/// Changes to main price lists, services and currencies reaching the coverage plans priced from
/// them. A plan with a 10 % discount and 80 % coverage on a list price of 200 charges 180: 144
/// covered and 36 paid by the patient.
/// </summary>
[Collection(AppCollection.Name)]
public class CoveragePlanPricingTests
{
    /// <summary>
    /// Base path of the price-list service API; price item ids and list ids are appended to it.
    /// </summary>
    private const string Url = "/api/app/main-price-list-service";
    private readonly HttpClient Client;
    private readonly Pricing Pricing;

    public CoveragePlanPricingTests(AdminpanelApp app)
    {
        Client = app.Client;
        Pricing = new Pricing(app.Client);
    }

    /// <summary>
    /// Lists and services are compared by their name, which is also the key of
    /// CoveragePlanPricesAsync's result.
    /// </summary>
    private static string Name(JsonElement value) => value.GetProperty("name").GetString()!;

    // A list used by a plan (10 % discount, 80 % coverage) and a locked plan, and a service priced
    // 200 on the list.
    private async Task<(JsonElement List, Guid Plan, Guid LockedPlan, JsonElement Service, string PricedId)> PricedPlanAsync()
    {
        var list = await Pricing.PriceListAsync();
        var plan = await Pricing.CoveragePlanAsync((list, 10, 80));
        // Same list and percentages, but locked, so changes to the list must not reach this plan.
        var lockedPlan = await Pricing.CoveragePlanAsync((list, 10, 80), lockSynchronization: true);
        var service = await Pricing.ServiceAsync();
        // Pricing on the list is what pushes the service to the plans; the returned price item id
        // is used later to change or delete the price.
        var pricedId = await Pricing.PriceAsync(list, service, 200);
        return (list, plan, lockedPlan, service, pricedId);
    }

    [Fact]
    public async Task A_service_added_to_a_list_is_priced_on_the_plans_that_are_not_locked()
    {
        var (list, plan, lockedPlan, service, _) = await PricedPlanAsync();

        var prices = await Pricing.CoveragePlanPricesAsync(plan);

        Assert.Equal((180m, 144m, 36m, Name(list)), prices[Name(service)]);
        // The same pricing leaves the locked plan with no rows at all.
        Assert.Empty(await Pricing.CoveragePlanPricesAsync(lockedPlan));
    }

    [Fact]
    public async Task A_price_change_reprices_the_service_on_the_plans()
    {
        var (_, plan, _, service, pricedId) = await PricedPlanAsync();

        // New price 300: less 10 % gives 270, and 80 % of that is 216 covered, leaving 54 for the
        // patient.
        await AdminpanelApp.ReadAsync(await Client.PutAsync($"{Url}/{pricedId}/service-price?newPrice=300", null));

        var (price, covered, patient, _) = (await Pricing.CoveragePlanPricesAsync(plan))[Name(service)];
        Assert.Equal((270m, 216m, 54m), (price, covered, patient));
    }

    [Fact]
    public async Task A_raise_of_the_list_raises_the_plans_prices()
    {
        var (list, plan, _, service, _) = await PricedPlanAsync();

        // A 10 % raise takes 200 to 220; the plan's 10 % discount gives 198, of which 158.4 is
        // covered and 39.6 is paid by the patient.
        await AdminpanelApp.ReadAsync(await Client.PostAsync($"{Url}/{Pricing.Id(list)}/raise-main-price-list-services-price?raisePercentage=10", null));

        var (price, covered, patient, _) = (await Pricing.CoveragePlanPricesAsync(plan))[Name(service)];
        Assert.Equal((198m, 158.4m, 39.6m), (price, covered, patient));
    }

    [Fact]
    public async Task A_discount_of_the_list_lowers_the_plans_prices()
    {
        var (list, plan, _, service, _) = await PricedPlanAsync();

        // Halving 200 gives 100, so the plan charges 90, with 72 covered and 18 paid by the
        // patient.
        await AdminpanelApp.ReadAsync(await Client.PostAsync($"{Url}/{Pricing.Id(list)}/discount-main-price-list-services-price?discountPercentage=50", null));

        var (price, covered, patient, _) = (await Pricing.CoveragePlanPricesAsync(plan))[Name(service)];
        Assert.Equal((90m, 72m, 18m), (price, covered, patient));
    }

    [Fact]
    public async Task An_uploaded_price_list_reprices_the_plans()
    {
        var (list, plan, _, service, _) = await PricedPlanAsync();

        // A one-row workbook sets the service to 300 on this list, giving the same 270, 216 and 54
        // as a direct price change.
        var upload = await AdminpanelApp.ReadAsync(await MainPriceListServiceTests.UploadAsync(Client,
            MainPriceListServiceTests.Workbook(new[] { Name(list), Name(service), "300", Pricing.Id(service) })));

        // The upload answer is used as the failure message if the check fails.
        Assert.True(upload.GetProperty("isSuccess").GetBoolean(), upload.ToString());
        var (price, covered, patient, _) = (await Pricing.CoveragePlanPricesAsync(plan))[Name(service)];
        Assert.Equal((270m, 216m, 54m), (price, covered, patient));
    }

    [Fact]
    public async Task A_service_removed_from_the_list_leaves_the_plans()
    {
        var (_, plan, _, _, pricedId) = await PricedPlanAsync();

        // Deleting the price item removes the service from the plan priced from this list.
        await AdminpanelApp.ReadAsync(await Client.DeleteAsync($"{Url}/{pricedId}"));

        Assert.Empty(await Pricing.CoveragePlanPricesAsync(plan));
    }

    [Fact]
    public async Task A_plan_takes_a_service_from_its_parent_list_before_its_complementary_one()
    {
        var (parent, complementary) = (await Pricing.PriceListAsync(), await Pricing.PriceListAsync());
        // The parent list has a 10 % discount and 80 % coverage; the complementary list has no
        // discount and 50 % coverage.
        var plan = await Pricing.CoveragePlanAsync((parent, 10, 80), (complementary, 0, 50));
        var (first, second) = (await Pricing.ServiceAsync(), await Pricing.ServiceAsync());

        // The first service is priced on the complementary list before the parent and the second
        // after it, so the order of pricing cannot decide the result.
        await Pricing.PriceAsync(complementary, first, 100);
        await Pricing.PriceAsync(parent, first, 200);
        await Pricing.PriceAsync(parent, second, 200);
        await Pricing.PriceAsync(complementary, second, 100);
        var prices = await Pricing.CoveragePlanPricesAsync(plan);

        // Both services take the parent's 200, giving 180, 144 and 36; the complementary 100 would
        // have given 100, 50 and 50.
        Assert.Equal((180m, 144m, 36m, Name(parent)), prices[Name(first)]);
        Assert.Equal((180m, 144m, 36m, Name(parent)), prices[Name(second)]);
    }

    [Fact]
    public async Task A_renamed_list_is_renamed_on_its_plans()
    {
        var (list, plan, _, service, _) = await PricedPlanAsync();
        var renamed = Pricing.Unique("Renamed");

        await AdminpanelApp.ValueAsync(await Client.PutAsJsonAsync($"/api/app/main-price-list/{Pricing.Id(list)}", new { name = renamed, note = "" }));

        // The plan row keeps its own copy of the parent list's name, and each price row keeps one
        // too.
        Assert.Equal(renamed, (await Pricing.CoveragePlanRowAsync(plan))["ParentCoveragePlan_PriceListName"]);
        Assert.Equal(renamed, (await Pricing.CoveragePlanPricesAsync(plan))[Name(service)].List);
    }

    [Fact]
    public async Task A_changed_currency_reaches_its_plans()
    {
        // Code C1 becomes C2 below, while the exchange rate and flags stay the same.
        var currency = await AdminpanelApp.ValueAsync(await Client.PostAsJsonAsync("/api/app/currency",
            new { code = "C1", name = Pricing.Unique("Currency"), exchangeRate = 2, description = "", isActive = true, isDefault = false }));
        var list = await Pricing.PriceListAsync();
        var plan = await Pricing.CoveragePlanAsync((list, 0, 0), currencyId: Pricing.Id(currency));
        var renamed = Pricing.Unique("Renamed");

        await AdminpanelApp.ValueAsync(await Client.PutAsJsonAsync($"/api/app/currency/{Pricing.Id(currency)}",
            new { code = "C2", name = renamed, exchangeRate = 2, description = "", isActive = true, isDefault = false }));
        var row = await Pricing.CoveragePlanRowAsync(plan);

        // The plan row keeps copies of the currency's code and name, which the update must
        // rewrite.
        Assert.Equal(("C2", renamed), (row["Currency_CurrencyCode"], row["Currency_CurrencyName"]));
    }

    [Fact]
    public async Task A_changed_service_is_copied_to_price_lists_and_plans()
    {
        var (_, plan, _, service, pricedId) = await PricedPlanAsync();
        var renamed = Pricing.Unique("Renamed");

        // Same code, new name and inactive; ServiceBody fills in the rest of the body.
        await AdminpanelApp.ValueAsync(await Client.PutAsJsonAsync($"/api/app/service-service/{Pricing.Id(service)}",
            Pricing.ServiceBody(renamed, code: service.GetProperty("code").GetString(), isActive: false)));
        var priced = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/{pricedId}"));
        // Read straight from the table: the plan has a single service row holding its own copies
        // of the name and active flag.
        var planService = (await TestDatabase.QueryAsync("""select * from "CoveragePlanServices" where "CoveragePlan_Id" = @id""", ("id", plan))).Single();

        Assert.Equal((renamed, false), (priced.GetProperty("serviceName").GetString(), priced.GetProperty("isActive").GetBoolean()));
        Assert.Equal((renamed, false), (planService["Service_Name"], planService["Service_IsActive"]));
    }

    [Fact]
    public async Task Each_change_to_a_plan_s_prices_is_written_to_the_plan_s_log()
    {
        var (list, plan, _, service, pricedId) = await PricedPlanAsync();
        // The answers to the price change and the raise are not read; the log is checked instead.
        await Client.PutAsync($"{Url}/{pricedId}/service-price?newPrice=300", null);
        await Client.PostAsync($"{Url}/{Pricing.Id(list)}/raise-main-price-list-services-price?raisePercentage=10", null);

        // The plan row stores its log as JSON text, which is parsed here into its entries in
        // order.
        var log = JsonDocument.Parse((string)(await Pricing.CoveragePlanRowAsync(plan))["CoveragePlanLogs"]).RootElement.EnumerateArray().ToList();

        // The entries follow the changes in order: the first pricing, the price change from 180 to
        // 270 on the plan, then the 10 % raise.
        Assert.Equal(new[] { 1, 2, 4 }, log.Select(e => e.GetProperty("Action").GetInt32()));
        Assert.Equal(Name(service), log[1].GetProperty("ServiceName").GetString());
        // Log values are strings, parsed with the invariant culture so the decimal point is read
        // the same way on any machine.
        decimal Value(JsonElement entry, string name) => decimal.Parse(entry.GetProperty(name).GetString()!, System.Globalization.CultureInfo.InvariantCulture);
        Assert.Equal((180m, 270m), (Value(log[1], "OldValue"), Value(log[1], "UpdatedValue")));
        Assert.Equal(10m, Value(log[2], "ChangedValue"));
    }
}
