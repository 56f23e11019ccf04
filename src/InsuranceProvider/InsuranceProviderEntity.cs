/*
 * Tenant-owned, versioned insurance provider aggregate. Create sets the id, the optional login
 * user and the code, then runs Update. Update first calls UpdateFromGlab for the fields GLAB
 * keeps, then sets the rest. The code changes only through SetCode and the login user only through
 * SetUser. UpdateAdditionalInfoType and SetAddressNames rewrite the copied names inside the
 * additional info and address records with with-expressions, and the log list only grows through
 * AddLog.
 */
using gardenor.lims.adminpanel.Args.AdditionalInfo;
using gardenor.lims.adminpanel.Args.InsuranceProvider;
using gardenor.lims.adminpanel.Enums;
using Volo.Abp.Auditing;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace gardenor.lims.adminpanel.InsuranceProvider;

/// <summary>
/// An insurance provider: its contract, limits and portal login (the identity user UserId with
/// PortalLoginUserName), with its additional info fields and log.
/// </summary>
public class InsuranceProviderEntity : AggregateRoot<Guid>, IMultiTenant, IHasEntityVersion
{
    public Guid? TenantId { get; private set; }

    public int EntityVersion { get; private set; }

    public Guid? UserId { get; private set; }

    public string Name { get; private set; }

    public string Code { get; private set; }

    public string? PhoneNumber { get; private set; }

    public PaymentTypeEnum PaymentType { get; private set; }

    public bool IsActive { get; private set; }

    public bool AutoRenewal { get; private set; }

    public DateTime ContractStartDate { get; private set; }

    public DateTime ContractExpireDate { get; private set; }

    public string? AddressLine { get; private set; }

    public InsuranceProviderAddressValueObject Address { get; private set; }

    public InsuranceProviderCategoryValueObject ProviderCategory { get; private set; }

    public decimal VisitMinimumPaidPercentage { get; private set; }

    public int MaximumServicesNumber { get; private set; }

    public int MaximumRequestLimitPerPatient { get; private set; }

    public decimal MaximumCoverageLimitPatientPerMonth { get; private set; }

    public decimal MaximumCoverageLimitPatientPerYear { get; private set; }

    public decimal MaximumCoverageLimitPerRequest { get; private set; }

    public bool NotificationSkipped { get; private set; }

    public bool PortalLoginAccess { get; private set; }

    public string? PortalLoginUserName { get; private set; }

    public string? PortalLoginPassword { get; private set; }

    public InsuranceProviderLinkedRequirementsFormValueObject? LinkedRequirementsForm { get; private set; }

    /// <summary>
    /// SetAdditionalInfo and UpdateAdditionalInfoType replace the whole list, so anyone still
    /// holding the old list keeps seeing the old contents.
    /// </summary>
    public List<InsuranceProviderAdditionalInfoValueObject> AdditionalInfo { get; private set; } = new();

    /// <summary>
    /// Only AddLog changes this list, by appending; nothing here removes entries.
    /// </summary>
    public List<InsuranceProviderLogValueObject> InsuranceProviderLogs { get; private set; } = new();

    /// <summary>
    /// Lets persistence create instances without arguments; both lists still start empty through
    /// their initialisers.
    /// </summary>
    private InsuranceProviderEntity()
    {
    }

    private InsuranceProviderEntity(CreateInsuranceProviderArgs args) : base(args.Id)
    {
        UserId = args.UserId;
        // A null code becomes an empty string, so Code is never null right after Create.
        Code = args.Code ?? string.Empty;
        // Creation and update share one set of rules. For example, a blank PortalLoginUserName or
        // password at creation leaves the field null, since the prior value is null.
        Update(args);
    }

    public static InsuranceProviderEntity Create(CreateInsuranceProviderArgs args) => new(args);

    // The code stays: it is the GLAB key and the login user's default name. An empty password keeps
    // the stored one, as the login user does.
    public void Update(UpdateInsuranceProviderArgs args)
    {
        UpdateFromGlab(args);
        AddressLine = args.AddressLine;
        PhoneNumber = args.PhoneNumber;
        PaymentType = args.PaymentType;
        // A missing category name is stored as an empty string, not null.
        ProviderCategory = new InsuranceProviderCategoryValueObject(args.ProviderCategoryId, args.ProviderCategoryName ?? string.Empty);
        // Each missing name becomes an empty string; the region id is taken as given.
        Address = new InsuranceProviderAddressValueObject(args.RegionId, args.RegionName ?? string.Empty, args.CityName ?? string.Empty,
            args.StateName ?? string.Empty, args.CountryName ?? string.Empty);
        // The yearly per-patient limit is set here, outside UpdateFromGlab, so an update through
        // UpdateFromGlab alone leaves it unchanged.
        MaximumCoverageLimitPatientPerYear = args.MaximumCoverageLimitPatientPerYear;
        NotificationSkipped = args.NotificationSkipped;
        PortalLoginAccess = args.PortalLoginAccess;
        // A null or blank name keeps the current one. For example, stored "acme" with incoming " "
        // stays "acme", while incoming "acme2" replaces it.
        PortalLoginUserName = string.IsNullOrWhiteSpace(args.PortalLoginUserName) ? PortalLoginUserName : args.PortalLoginUserName;
        // Unlike the user name, a null form clears the link instead of keeping the old one.
        LinkedRequirementsForm = args.LinkedRequirementsForm == null
            ? null
            : new InsuranceProviderLinkedRequirementsFormValueObject(args.LinkedRequirementsForm.LinkedRequirementsFormId,
                args.LinkedRequirementsForm.LinkedRequirementsFormName);
    }

    // GLAB keeps only a provider's name, state, contract, portal password and limits.
    public void UpdateFromGlab(UpdateInsuranceProviderArgs args)
    {
        Name = args.Name;
        IsActive = args.IsActive;
        AutoRenewal = args.AutoRenewal;
        ContractStartDate = args.ContractStartDate;
        ContractExpireDate = args.ContractExpireDate;
        VisitMinimumPaidPercentage = args.VisitMinimumPaidPercentage;
        MaximumServicesNumber = args.MaximumServicesNumber;
        MaximumRequestLimitPerPatient = args.MaximumRequestLimitPerPatient;
        MaximumCoverageLimitPatientPerMonth = args.MaximumCoverageLimitPatientPerMonth;
        MaximumCoverageLimitPerRequest = args.MaximumCoverageLimitPerRequest;
        // Same keep-on-blank rule as the user name in Update: null, empty or whitespace leaves the
        // stored password.
        PortalLoginPassword = string.IsNullOrWhiteSpace(args.PortalLoginPassword) ? PortalLoginPassword : args.PortalLoginPassword;
    }

    /// <summary>
    /// Sets both values together even when userName is blank, unlike the keep-on-blank rule in
    /// Update.
    /// </summary>
    public void SetUser(Guid userId, string userName)
    {
        UserId = userId;
        PortalLoginUserName = userName;
    }

    /// <summary>
    /// The only way to change Code after creation; no uniqueness check happens here.
    /// </summary>
    public void SetCode(string code) => Code = code;

    public void SetIsActive(bool isActive) => IsActive = isActive;

    public void SetAdditionalInfo(List<InsuranceProviderAdditionalInfoValueObject> additionalInfo) => AdditionalInfo = additionalInfo;

    /// <summary>
    /// Rewrites the type name, pattern and obligatoriness of every entry whose type id matches,
    /// keeping each entry's value, and leaves the others as they are. The result is a new list. For
    /// example, entries of types A and B with args for A give A the new name while B stays the
    /// same.
    /// </summary>
    public void UpdateAdditionalInfoType(UpdateAdditionalInfoValueObjectArgs args) =>
        AdditionalInfo = AdditionalInfo
            .Select(a => a.AdditionalInfoTypeId == args.AdditionalInfoTypeId
                ? a with { AdditionalInfoTypeName = args.AdditionalInfoTypeName, ValidationRegex = args.ValidationRegex, Obligatoriness = args.Obligatoriness }
                : a)
            .ToList();

    /// <summary>
    /// Keeps RegionId and replaces the four names. Address must already be set, since a
    /// with-expression on a null record throws.
    /// </summary>
    public void SetAddressNames(string regionName, string cityName, string stateName, string countryName) =>
        Address = Address with { RegionName = regionName, CityName = cityName, StateName = stateName, CountryName = countryName };

    /// <summary>
    /// Appends to the end, so entries stay in the order they were added.
    /// </summary>
    public void AddLog(InsuranceProviderLogValueObject log) => InsuranceProviderLogs.Add(log);
}
