/*
 * Holds a coverage plan's settings together with copied names of its related records in one
 * aggregate. Create sets the code and insurance provider, then reuses Update for everything else,
 * so the provider is fixed at creation and afterwards only renamed through SetInsuranceProvider.
 * Update replaces most fields wholesale but keeps the current code and currency when the args give
 * null. The Set methods patch copied names of branches, provider, currency, form and price lists
 * through record with-expressions, and AddLog appends to the plan's log list.
 */
using gardenor.lims.adminpanel.Args.CoveragePlan;
using Volo.Abp.Auditing;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace gardenor.lims.adminpanel.CoveragePlan;

/// <summary>
/// An insurance coverage plan of an insurance provider, allowed at some branches. Its services are
/// priced from up to three main price lists: a service comes from the parent list, else the
/// complementary one, else the last complementary one.
/// </summary>
public class CoveragePlanEntity : AggregateRoot<Guid>, IMultiTenant, IHasEntityVersion
{
    public Guid? TenantId { get; private set; }

    public int EntityVersion { get; private set; }

    public string? Code { get; private set; }

    public string Name { get; private set; }

    public bool Active { get; private set; }

    // One plan of each insurance provider is its default.
    public bool IsDefault { get; private set; }

    public bool NotificationSkipped { get; private set; }

    public int MaximumRequestLimitPerPatient { get; private set; }

    public decimal MaximumCoverageLimitPerRequest { get; private set; }

    public decimal MaximumCoverageLimitPatientPerMonth { get; private set; }

    public decimal MaximumCoverageLimitPatientPerYear { get; private set; }

    public int MaximumServicesNumber { get; private set; }

    public CoveragePlanLinkedRequirementsFormValueObject? LinkedRequirementsForm { get; private set; }

    // Set when the plan's form differs from its insurance provider's, which then no longer changes it.
    public bool LinkedRequirementsFormOverriden { get; private set; }

    public CoveragePlanInsuranceProviderValueObject InsuranceProvider { get; private set; }

    // A locked plan keeps its prices when its price lists change.
    public bool LockSynchronization { get; private set; }

    public CoveragePlanCurrencyValueObject Currency { get; private set; }

    public CoveragePlanPriceListValueObject? ParentCoveragePlan { get; private set; }

    public CoveragePlanPriceListValueObject? ComplementaryCoveragePlan { get; private set; }

    public CoveragePlanPriceListValueObject? LastComplementaryCoveragePlan { get; private set; }

    /// <summary>
    /// Starts empty, and Create does not fill it, so a new plan has no allowed branches until
    /// SetAllowedBranches is called.
    /// </summary>
    public List<CoveragePlanBranchValueObject> AllowedBranches { get; private set; } = new();

    /// <summary>
    /// Grows only through AddLog; nothing here removes entries.
    /// </summary>
    public List<CoveragePlanLogValueObject> CoveragePlanLogs { get; private set; } = new();

    private CoveragePlanEntity()
    {
    }

    private CoveragePlanEntity(CreateCoveragePlanArgs args) : base(args.Id)
    {
        Code = args.Code;
        InsuranceProvider = new CoveragePlanInsuranceProviderValueObject(args.Provider.Id, args.Provider.Code, args.Provider.Name);
        // Update fills every other field, so creation and update stay in step; at this point
        // Currency is still null, so args without a currency leave it null.
        Update(args);
    }

    public static CoveragePlanEntity Create(CreateCoveragePlanArgs args) => new(args);

    public void Update(UpdateCoveragePlanArgs args)
    {
        // A null code keeps the current one, so Code "CP1" with a null args.Code stays "CP1",
        // while any non-null value replaces it.
        Code = args.Code ?? Code;
        Name = args.Name;
        Active = args.Active;
        IsDefault = args.IsDefault;
        LockSynchronization = args.LockSynchronization;
        NotificationSkipped = args.NotificationSkipped;
        MaximumRequestLimitPerPatient = args.MaximumRequestLimitPerPatient;
        MaximumCoverageLimitPerRequest = args.MaximumCoverageLimitPerRequest;
        MaximumCoverageLimitPatientPerMonth = args.MaximumCoverageLimitPatientPerMonth;
        MaximumCoverageLimitPatientPerYear = args.MaximumCoverageLimitPatientPerYear;
        MaximumServicesNumber = args.MaximumServicesNumber;
        // Unlike Code and Currency, a null form clears the plan's form rather than keeping it.
        LinkedRequirementsForm = args.LinkedRequirementsForm == null
            ? null
            : new CoveragePlanLinkedRequirementsFormValueObject(args.LinkedRequirementsForm.LinkedRequirementsFormId,
                args.LinkedRequirementsForm.LinkedRequirementsFormName);
        // The override flag is taken from the args on every update, so a caller that omits it
        // resets it to false.
        LinkedRequirementsFormOverriden = args.LinkedRequirementsFormOverriden;
        // A null currency keeps the current one, so an update may leave it out.
        Currency = args.Currency == null ? Currency : new CoveragePlanCurrencyValueObject(args.Currency.Id, args.Currency.Code, args.Currency.Name);
        // Each price list slot is replaced outright, so a null slot in the args removes that list
        // from the plan.
        ParentCoveragePlan = ToPriceList(args.ParentCoveragePlan);
        ComplementaryCoveragePlan = ToPriceList(args.ComplementaryCoveragePlan);
        LastComplementaryCoveragePlan = ToPriceList(args.LastComplementaryCoveragePlan);
    }

    public void SetIsDefault(bool isDefault) => IsDefault = isDefault;

    public void SetActive(bool active) => Active = active;

    /// <summary>
    /// Stores the given list object itself, so later changes the caller makes to that list show up
    /// on the plan.
    /// </summary>
    public void SetAllowedBranches(List<CoveragePlanBranchValueObject> allowedBranches) => AllowedBranches = allowedBranches;

    /// <summary>
    /// Rebuilds the list and changes only entries whose BranchId matches, keeping their plan id and
    /// code; an unknown branch id leaves every entry as it was.
    /// </summary>
    public void SetBranch(Guid branchId, string branchCode, string branchName, bool branchActive) =>
        AllowedBranches = AllowedBranches
            .Select(b => b.BranchId == branchId ? b with { BranchCode = branchCode, BranchName = branchName, BranchActive = branchActive } : b)
            .ToList();

    /// <summary>
    /// Keeps the provider id and changes only the copied code and name.
    /// </summary>
    public void SetInsuranceProvider(string insuranceProviderCode, string insuranceProviderName) =>
        InsuranceProvider = InsuranceProvider with { InsuranceProviderCode = insuranceProviderCode, InsuranceProviderName = insuranceProviderName };

    /// <summary>
    /// A null id clears the form, and any id builds a new value object with the given name, which
    /// may be null.
    /// </summary>
    public void SetLinkedRequirementsForm(Guid? linkedRequirementsFormId, string? linkedRequirementsFormName) =>
        LinkedRequirementsForm = linkedRequirementsFormId == null
            ? null
            : new CoveragePlanLinkedRequirementsFormValueObject(linkedRequirementsFormId.Value, linkedRequirementsFormName);

    /// <summary>
    /// Keeps the currency id and changes only the copied code and name.
    /// </summary>
    public void SetCurrency(string currencyCode, string currencyName) =>
        Currency = Currency with { CurrencyCode = currencyCode, CurrencyName = currencyName };

    /// <summary>
    /// Renames every slot that holds this price list, so a list used in two slots is renamed in
    /// both.
    /// </summary>
    public void SetPriceListName(Guid priceListId, string priceListCode, string priceListName)
    {
        ParentCoveragePlan = Renamed(ParentCoveragePlan, priceListId, priceListCode, priceListName);
        ComplementaryCoveragePlan = Renamed(ComplementaryCoveragePlan, priceListId, priceListCode, priceListName);
        LastComplementaryCoveragePlan = Renamed(LastComplementaryCoveragePlan, priceListId, priceListCode, priceListName);
    }

    public void AddLog(CoveragePlanLogValueObject log) => CoveragePlanLogs.Add(log);

    /// <summary>
    /// Copies the discount and coverage percentages along with the list's id, code and name, and
    /// null args give an empty slot.
    /// </summary>
    private static CoveragePlanPriceListValueObject? ToPriceList(CreateCoveragePlanPriceListValueObjectArgs? args) =>
        args == null
            ? null
            : new CoveragePlanPriceListValueObject(args.PriceListId, args.PriceListCode, args.PriceListName, args.DiscountPercentage,
                args.CoveragePercentage);

    /// <summary>
    /// For an empty slot priceList?.PriceListId is null, which never equals a Guid, so the slot
    /// stays null.
    /// </summary>
    private static CoveragePlanPriceListValueObject? Renamed(CoveragePlanPriceListValueObject? priceList, Guid priceListId,
        string priceListCode, string priceListName) =>
        priceList?.PriceListId == priceListId ? priceList with { PriceListCode = priceListCode, PriceListName = priceListName } : priceList;
}
