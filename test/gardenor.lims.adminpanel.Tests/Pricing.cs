using System.Net.Http.Json;
using System.Text.Json;

namespace gardenor.lims.adminpanel.Tests;

/// <summary>
/// Services, main price lists, priced services, insurance providers and coverage plans made over
/// HTTP, branches, which no endpoint serves yet, written to the program's database, and coverage
/// plans' prices read from it.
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

    // An insurance provider with a login user, whose user name is its code ("I" and the number).
    public async Task<JsonElement> InsuranceProviderAsync(string? name = null)
    {
        await OrganizationTests.AllowMobileNumbersAsync(Client);
        return await AdminpanelApp.ValueAsync(await Client.PostAsJsonAsync("/api/app/insurance-provider", InsuranceProviderBody(name ?? Unique("Provider"))));
    }

    public static object InsuranceProviderBody(string name, string? code = null, string phoneNumber = "01211111111", int contractDays = 365) => new
    {
        name, code = code ?? NewCode(), phoneNumber, paymentType = 1, isActive = true,
        contractStartDate = DateTime.Today, contractExpireDate = DateTime.Today.AddDays(contractDays), providerCategoryId = Guid.NewGuid(),
        providerCategoryName = "Category", portalLoginPassword = OrganizationTests.Password, visitMinimumPaidPercentage = 10,
        maximumServicesNumber = 5, maximumRequestLimitPerPatient = 3, maximumCoverageLimitPerRequest = 1000,
        address = new { regionId = Guid.NewGuid(), regionName = "Region", cityName = "City", stateName = "State", countryName = "Country" },
    };

    // An insurance provider's GLAB number.
    public static string NewCode() => Random.Shared.Next(100_000_000, int.MaxValue).ToString();

    // A branch, which no endpoint serves yet.
    public static async Task<Guid> BranchAsync()
    {
        var id = Guid.NewGuid();
        await TestDatabase.ExecuteAsync("""
            insert into "Branches" ("Id", "EntityVersion", "BranchCode", "Name", "Address", "Latitude", "Longitude", "ActiveStatus",
                "LinkToAllPricePlans", "Region_RegionId", "Region_RegionName", "Region_CityName", "Region_StateName", "Region_CountryName",
                "AdditionalInfo", "WorkingTimes", "CoveragePlans", "BranchUsers")
            values (@id, 0, @code, @code, 'Address', 30, 31, true, false, @id, 'Region', 'City', 'State', 'Country', '[]', '[]', '[]', '[]')
            """, ("id", id), ("code", Unique("BT")));
        return id;
    }

    // A plan's insurance provider, currency and branch, unless a test gives its own.
    private static (string ProviderId, string CurrencyId, Guid BranchId)? PlanOwner;

    // A coverage plan at a branch, taking prices from a parent list and, when given, a complementary
    // one, each with its discount and coverage percentages.
    public async Task<Guid> CoveragePlanAsync((JsonElement List, decimal Discount, decimal Coverage) parent,
        (JsonElement List, decimal Discount, decimal Coverage)? complementary = null, bool lockSynchronization = false,
        string? currencyId = null, string? providerId = null, string? name = null, bool withCode = true)
    {
        PlanOwner ??= (Id(await InsuranceProviderAsync()), Id(await AdminpanelApp.ValueAsync(await Client.PostAsJsonAsync("/api/app/currency",
            new { code = "1", name = Unique("Currency"), exchangeRate = 1, description = "", isActive = true, isDefault = false }))), await BranchAsync());
        var (ownerProviderId, ownerCurrencyId, branchId) = PlanOwner.Value;
        object PriceList((JsonElement List, decimal Discount, decimal Coverage) p) =>
            new { priceListId = Id(p.List), discountPercentage = p.Discount, coveragePercentage = p.Coverage };
        name ??= Unique("Plan");
        var plan = await AdminpanelApp.ValueAsync(await Client.PostAsJsonAsync("/api/app/coverage-plan", new
        {
            code = withCode ? name : null, name, providerId = providerId ?? ownerProviderId, currencyId = currencyId ?? ownerCurrencyId, branchIds = new[] { branchId },
            active = true, lockSynchronization, parentCoveragePlan = PriceList(parent),
            complementaryCoveragePlan = complementary.HasValue ? PriceList(complementary.Value) : null,
        }));
        return Guid.Parse(Id(plan));
    }

    public static async Task<Dictionary<string, object>> CoveragePlanRowAsync(Guid id) =>
        (await TestDatabase.QueryAsync("""select * from "CoveragePlans" where "Id" = @id""", ("id", id))).Single();

    // The plan's priced services by service name: the price, its covered and its patient part, and
    // the list it came from.
    public static async Task<Dictionary<string, (decimal Price, decimal Covered, decimal Patient, string? List)>> CoveragePlanPricesAsync(Guid id) =>
        (await TestDatabase.QueryAsync("""select * from "CoveragePlanServices" where "CoveragePlan_Id" = @id""", ("id", id)))
        .ToDictionary(r => (string)r["Service_Name"], r => ((decimal)r["ServicePrice"], (decimal)r["InsuranceCoveragePrice"],
            (decimal)r["PatientPrice"], r["MainPriceList_Name"] as string));
}
