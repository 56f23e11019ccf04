using Volo.Abp.Auditing;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace gardenor.lims.adminpanel.CoveragePlan;

/// <summary>
/// An insurance coverage plan. Its services are priced from up to three main price lists: a service
/// comes from the parent list, else the complementary one, else the last complementary one.
/// </summary>
public class CoveragePlanEntity : AggregateRoot<Guid>, IMultiTenant, IHasEntityVersion
{
    public Guid? TenantId { get; private set; }

    public int EntityVersion { get; private set; }

    public string Code { get; private set; }

    public string Name { get; private set; }

    // A locked plan keeps its prices when its price lists change.
    public bool LockSynchronization { get; private set; }

    public CoveragePlanCurrencyValueObject Currency { get; private set; }

    public CoveragePlanPriceListValueObject? ParentCoveragePlan { get; private set; }

    public CoveragePlanPriceListValueObject? ComplementaryCoveragePlan { get; private set; }

    public CoveragePlanPriceListValueObject? LastComplementaryCoveragePlan { get; private set; }

    public List<CoveragePlanLogValueObject> CoveragePlanLogs { get; private set; } = new();

    private CoveragePlanEntity()
    {
    }

    public void SetCurrency(string currencyCode, string currencyName) =>
        Currency = Currency with { CurrencyCode = currencyCode, CurrencyName = currencyName };

    public void SetPriceListName(Guid priceListId, string priceListCode, string priceListName)
    {
        ParentCoveragePlan = Renamed(ParentCoveragePlan, priceListId, priceListCode, priceListName);
        ComplementaryCoveragePlan = Renamed(ComplementaryCoveragePlan, priceListId, priceListCode, priceListName);
        LastComplementaryCoveragePlan = Renamed(LastComplementaryCoveragePlan, priceListId, priceListCode, priceListName);
    }

    public void AddLog(CoveragePlanLogValueObject log) => CoveragePlanLogs.Add(log);

    private static CoveragePlanPriceListValueObject? Renamed(CoveragePlanPriceListValueObject? priceList, Guid priceListId,
        string priceListCode, string priceListName) =>
        priceList?.PriceListId == priceListId ? priceList with { PriceListCode = priceListCode, PriceListName = priceListName } : priceList;
}
