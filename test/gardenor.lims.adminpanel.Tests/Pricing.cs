using System.Net.Http.Json;
using System.Text.Json;

namespace gardenor.lims.adminpanel.Tests;

/// <summary>
/// Services, main price lists and priced services made over HTTP, and coverage plans, which no
/// endpoint serves yet, written to and read from the program's database.
/// </summary>
public sealed class Pricing
{
    // ServiceTypeEnum: an External service is not kept in GLAB and keeps the code it is given.
    public const int Laboratory = 1, External = 2, Pathology = 3;

    private readonly HttpClient Client;

    public Pricing(HttpClient client)
    {
        Client = client;
    }

    public static string Unique(string prefix) => prefix + Guid.NewGuid().ToString("N");

    public static object ServiceBody(string name, int serviceType = External, string? code = null, bool isActive = true) =>
        new { code = code ?? "C" + name, hisCode = "H" + name, name, serviceType, isActive, taxable = true, discountable = true };

    public async Task<JsonElement> ServiceAsync(string prefix = "Service", int serviceType = External, string? code = null) =>
        await AdminpanelApp.ValueAsync(await Client.PostAsJsonAsync("/api/app/service-service", ServiceBody(Unique(prefix), serviceType, code)));

    public async Task<JsonElement> PriceListAsync(string prefix = "List")
    {
        var name = Unique(prefix);
        return await AdminpanelApp.ValueAsync(await Client.PostAsJsonAsync("/api/app/main-price-list",
            new { code = "C" + name, name, note = "Note", activeStatus = true }));
    }

    // The priced service's id.
    public async Task<string> PriceAsync(JsonElement list, JsonElement service, decimal price) =>
        (await AdminpanelApp.ValueAsync(await Client.PostAsJsonAsync("/api/app/main-price-list-service",
            new { mainPriceListId = Id(list), serviceId = Id(service), servicePrice = price }))).GetProperty("id").GetString()!;

    public static string Id(JsonElement value) => value.GetProperty("id").GetString()!;

    // A coverage plan in the currency, taking prices from a parent list and, when given, a
    // complementary one, each with its discount and coverage percentages.
    public static async Task<Guid> CoveragePlanAsync((JsonElement List, decimal Discount, decimal Coverage) parent,
        (JsonElement List, decimal Discount, decimal Coverage)? complementary = null, bool lockSynchronization = false,
        (Guid Id, string Code, string Name)? currency = null)
    {
        var id = Guid.NewGuid();
        var (currencyId, currencyCode, currencyName) = currency ?? (Guid.NewGuid(), "CUR", "Currency");
        object Or(Func<(JsonElement List, decimal Discount, decimal Coverage), object> value) =>
            complementary.HasValue ? value(complementary.Value) : DBNull.Value;
        await TestDatabase.ExecuteAsync("""
            insert into "CoveragePlans" ("Id", "EntityVersion", "Code", "Name", "LockSynchronization",
                "Currency_CurrencyId", "Currency_CurrencyCode", "Currency_CurrencyName",
                "ParentCoveragePlan_PriceListId", "ParentCoveragePlan_PriceListCode", "ParentCoveragePlan_PriceListName",
                "ParentCoveragePlan_DiscountPercentage", "ParentCoveragePlan_CoveragePercentage",
                "ComplementaryCoveragePlan_PriceListId", "ComplementaryCoveragePlan_PriceListCode", "ComplementaryCoveragePlan_PriceListName",
                "ComplementaryCoveragePlan_DiscountPercentage", "ComplementaryCoveragePlan_CoveragePercentage")
            values (@id, 0, @code, @code, @locked, @currencyId, @currencyCode, @currencyName,
                @parentId, @parentCode, @parentName, @parentDiscount, @parentCoverage,
                @secondId::uuid, @secondCode::text, @secondName::text, @secondDiscount::numeric, @secondCoverage::numeric)
            """,
            ("id", id), ("code", Unique("Plan")), ("locked", lockSynchronization),
            ("currencyId", currencyId), ("currencyCode", currencyCode), ("currencyName", currencyName),
            ("parentId", Guid.Parse(Id(parent.List))), ("parentCode", Code(parent.List)), ("parentName", Name(parent.List)),
            ("parentDiscount", parent.Discount), ("parentCoverage", parent.Coverage),
            ("secondId", Or(c => Guid.Parse(Id(c.List)))), ("secondCode", Or(c => Code(c.List))), ("secondName", Or(c => Name(c.List))),
            ("secondDiscount", Or(c => c.Discount)), ("secondCoverage", Or(c => c.Coverage)));
        return id;
    }

    private static string Code(JsonElement value) => value.GetProperty("code").GetString()!;

    private static string Name(JsonElement value) => value.GetProperty("name").GetString()!;

    public static async Task<Dictionary<string, object>> CoveragePlanRowAsync(Guid id) =>
        (await TestDatabase.QueryAsync("""select * from "CoveragePlans" where "Id" = @id""", ("id", id))).Single();

    // The plan's priced services by service name: the price, its covered and its patient part, and
    // the list it came from.
    public static async Task<Dictionary<string, (decimal Price, decimal Covered, decimal Patient, string? List)>> CoveragePlanPricesAsync(Guid id) =>
        (await TestDatabase.QueryAsync("""select * from "CoveragePlanServices" where "CoveragePlan_Id" = @id""", ("id", id)))
        .ToDictionary(r => (string)r["Service_Name"], r => ((decimal)r["ServicePrice"], (decimal)r["InsuranceCoveragePrice"],
            (decimal)r["PatientPrice"], r["MainPriceList_Name"] as string));
}
