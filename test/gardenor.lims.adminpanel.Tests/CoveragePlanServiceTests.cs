/*
 * Each test prices a fresh service on a fresh plan with no discount or coverage by posting
 * straight to the coverage-plan-service API, then reads, changes or deletes that item. Body fixes
 * the service price at 100, so the patient percentage is also the patient price, and its remainder
 * is both the covered price and the covered percentage. AdminpanelApp.ValueAsync is used where
 * success is expected, and ReadAsync where the answer's success flags are checked.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Xunit;

namespace gardenor.lims.adminpanel.Tests;

/// <summary>
/// A service's price on a coverage plan set by hand over HTTP, each change written to the plan's log.
/// </summary>
[Collection(AppCollection.Name)]
public class CoveragePlanServiceTests
{
    private const string Url = "/api/app/coverage-plan-service";
    private readonly HttpClient Client;
    private readonly Pricing Pricing;

    public CoveragePlanServiceTests(AdminpanelApp app)
    {
        Client = app.Client;
        Pricing = new Pricing(app.Client);
    }

    /// <summary>
    /// With patientPercentage 40, the covered price and percentage are 60, the patient price is 40,
    /// and the refundable percentage is always 100.
    /// </summary>
    private static object Body(Guid plan, JsonElement service, decimal patientPercentage = 40) => new
    {
        coveragePlanId = plan, serviceId = Pricing.Id(service), servicePrice = 100, insuranceCoveragePrice = 100 - patientPercentage,
        insuranceCoveragePercentage = 100 - patientPercentage, patientPrice = patientPercentage, patientPercentage, refundablePercentage = 100,
    };

    private async Task<(Guid Plan, JsonElement Service, string Id)> PricedAsync()
    {
        var plan = await Pricing.CoveragePlanAsync((await Pricing.PriceListAsync(), 0, 0));
        var service = await Pricing.ServiceAsync();
        // Returns the plan, the service and the id of the new priced item.
        return (plan, service, Pricing.Id(await AdminpanelApp.ValueAsync(await Client.PostAsJsonAsync(Url, Body(plan, service)))));
    }

    [Fact]
    public async Task A_priced_service_is_read_updated_and_listed_and_its_changes_logged()
    {
        var (plan, service, id) = await PricedAsync();

        // At 30 %, the answer shows 30 for the patient and 70 covered.
        var updated = await AdminpanelApp.ValueAsync(await Client.PutAsJsonAsync($"{Url}/{id}", Body(plan, service, patientPercentage: 30)));
        var form = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/{id}/for-update"));
        var page = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}?CoveragePlanId={plan}&Name={service.GetProperty("name").GetString()}"));
        var byPair = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/by-service-and-coverage-plan-id?serviceId={Pricing.Id(service)}&coveraegPlanId={plan}"));
        // An empty term still counts the plan's single service.
        var names = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/names-for-auto-complete-by-coverage-plan-id?coveragePlanId={plan}&term="));
        var options = await AdminpanelApp.ValueAsync(await Client.GetAsync($"{Url}/coverage-plan-services-select-two-list-by-coverage-plan-id?coveragePlanId={plan}"));
        var log = await AdminpanelApp.ValueAsync(await Client.GetAsync($"/api/app/coverage-plan/coverage-plan-log-list?CoveragePlanId={plan}"));

        Assert.Equal((30m, 70m), (updated.GetProperty("patientPrice").GetDecimal(), updated.GetProperty("insuranceCoveragePrice").GetDecimal()));
        Assert.Equal(30m, form.GetProperty("patientPercentage").GetDecimal());
        Assert.Equal(id, Pricing.Id(Assert.Single(page.GetProperty("items").EnumerateArray())));
        Assert.Equal(id, Pricing.Id(byPair));
        Assert.Equal(1, names.GetProperty("totalCount").GetInt32());
        // The option text ends with the service's HIS code.
        Assert.EndsWith(service.GetProperty("hisCode").GetString()!, Assert.Single(options.EnumerateArray()).GetProperty("text").GetString());
        // There is one entry for the POST and one for the PUT; Order() makes the check independent
        // of the list's order.
        Assert.Equal(new[] { 1, 2 }, log.GetProperty("items").EnumerateArray().Select(e => e.GetProperty("action").GetInt32()).Order());
    }

    [Fact]
    public async Task Deleted_many_leave_the_plan()
    {
        var (plan, _, id) = await PricedAsync();

        // ids takes the priced item's id, and the answer is a result with an isSuccess flag.
        var deleted = await AdminpanelApp.ReadAsync(await Client.DeleteAsync($"{Url}/many?coveragePlanId={plan}&ids={id}"));

        Assert.True(deleted.GetProperty("isSuccess").GetBoolean());
        Assert.Empty(await Pricing.CoveragePlanPricesAsync(plan));
    }

    [Fact]
    public async Task A_fully_covered_service_is_saved_and_a_patient_percentage_over_100_is_refused()
    {
        var (plan, service, _) = await PricedAsync();

        // A second service is used because the first is already on the plan; 0 % means the service
        // is fully covered.
        var zero = await AdminpanelApp.ReadAsync(await Client.PostAsJsonAsync(Url, Body(plan, await Pricing.ServiceAsync(), patientPercentage: 0)));
        // At 120 %, Body makes the covered price and percentage -20.
        var over = await Client.PostAsJsonAsync(Url, Body(plan, service, patientPercentage: 120));

        Assert.True(zero.GetProperty("isSuccess").GetBoolean(), zero.ToString());
        Assert.Equal(HttpStatusCode.BadRequest, over.StatusCode);
    }

    [Fact]
    public async Task A_lookup_of_a_service_the_plan_does_not_price_answers_a_failed_result()
    {
        var (plan, _, _) = await PricedAsync();
        // This service is priced nowhere, so the lookup finds no item for the pair.
        var unpriced = await Pricing.ServiceAsync();

        // The answer's isFailed flag is read here, not a returned value.
        var found = await AdminpanelApp.ReadAsync(await Client.GetAsync($"{Url}/by-service-and-coverage-plan-id?serviceId={Pricing.Id(unpriced)}&coveraegPlanId={plan}"));

        Assert.True(found.GetProperty("isFailed").GetBoolean());
    }
}
