/*
 * Holds a branch's state behind private property setters, so changes go through its methods or
 * through the exposed lists. Create fills the branch through Update and leaves BranchCode empty
 * until SetBranchCode is called. Working time and additional info entries copy the branch's Id and
 * BranchCode at the moment they are built, and new testing units and HIS locations take the branch
 * Id. The Set methods replace whole lists, while AddHISLocation, AddTestingUnit and AddUser add to
 * them.
 */
using gardenor.lims.adminpanel.Args.AdditionalInfo;
using gardenor.lims.adminpanel.Args.Branch;
using Volo.Abp.Auditing;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace gardenor.lims.adminpanel.Branch;

/// <summary>
/// A branch of the laboratory: where it is, when it works, its default insurance provider and
/// coverage plan, the coverage plans linked to it (all of them with LinkToAllPricePlans), its
/// testing units, hospital information system locations and users.
/// </summary>
public class BranchEntity : AggregateRoot<Guid>, IMultiTenant, IHasEntityVersion
{
    public Guid? TenantId { get; private set; }

    public int EntityVersion { get; private set; }

    // "BT" and a number, given on create.
    public string BranchCode { get; private set; }

    public string Name { get; private set; }

    public string Address { get; private set; }

    public decimal Latitude { get; private set; }

    public decimal Longitude { get; private set; }

    public bool ActiveStatus { get; private set; }

    public bool LinkToAllPricePlans { get; private set; }

    public BranchRegionValueObject Region { get; private set; }

    public BrancheDefaultInsuranceProviderValueObject? InsuranceProvider { get; private set; }

    public BrancheDefaultCoveragePlanValueObject? CoveragePlan { get; private set; }

    public List<BranchAdditionalInfoValueObject> AdditionalInfo { get; private set; } = new();

    public List<BranchWorkingTimeValueObject> WorkingTimes { get; private set; } = new();

    public List<BranchCoveragePlanValueObject> CoveragePlans { get; private set; } = new();

    public List<BranchUserValueObject> BranchUsers { get; private set; } = new();

    public List<BranchTestingUnitEntity> TestingUnits { get; private set; } = new();

    public List<BranchHISLocationsEntity> HISLocations { get; private set; } = new();

    private BranchEntity()
    {
    }

    private BranchEntity(CreateBranchArgs args) : base(args.Id)
    {
        // Starts empty because the code is assigned later by SetBranchCode. The create args also
        // serve as the update args, so Update fills every other field.
        BranchCode = string.Empty;
        Update(args);
    }

    public static BranchEntity Create(CreateBranchArgs args) => new(args);

    public void Update(UpdateBranchArgs args)
    {
        Name = args.Name;
        Address = args.Address;
        Latitude = args.Latitude;
        Longitude = args.Longitude;
        ActiveStatus = args.ActiveStatus;
        LinkToAllPricePlans = args.LinkToAllPricePlans;
        // Region is rebuilt whole from the args on every update, so all five of its parts come
        // from the caller.
        Region = new BranchRegionValueObject(args.RegionId, args.RegionName, args.CityName, args.StateName, args.CountryName);
        // A null id clears the default provider, and the same rule clears the default coverage
        // plan on the next line. Otherwise the name is stored as given.
        InsuranceProvider = args.InsuranceProviderId == null
            ? null
            : new BrancheDefaultInsuranceProviderValueObject(args.InsuranceProviderId.Value, args.InsuranceProviderName);
        CoveragePlan = args.CoveragePlanId == null ? null : new BrancheDefaultCoveragePlanValueObject(args.CoveragePlanId.Value, args.CoveragePlanName);
    }

    public void SetBranchCode(string branchCode) => BranchCode = branchCode;

    public void SetActiveStatus(bool activeStatus) => ActiveStatus = activeStatus;

    /// <summary>
    /// Each tuple becomes an entry stamped with the branch's current Id and BranchCode, and an
    /// empty list clears them all. Example: (1, 08:00, 16:00) on branch BT3 stores BT3, day 1,
    /// 08:00 to 16:00.
    /// </summary>
    public void SetWorkingTimes(List<(byte day, TimeSpan start, TimeSpan end)> workingTimes) =>
        WorkingTimes = workingTimes.Select(w => new BranchWorkingTimeValueObject(Id, BranchCode, w.day, w.start, w.end)).ToList();

    /// <summary>
    /// Replaces all entries. Each new entry copies the branch Id and current BranchCode plus the
    /// type fields and value from args.
    /// </summary>
    public void SetAdditionalInfo(List<AdditionalInfoValueObjectArgs> additionalInfo) =>
        AdditionalInfo = additionalInfo
            .Select(a => new BranchAdditionalInfoValueObject(Id, BranchCode, a.AdditionalInfoTypeId, a.AdditionalInfoTypeName, a.AdditionalInfoValue,
                a.ValidationRegex, a.Obligatoriness))
            .ToList();

    /// <summary>
    /// Rewrites the name, pattern and obligatoriness of every entry of the given type and keeps its
    /// stored value. Other entries are unchanged, and a type the branch lacks changes nothing.
    /// </summary>
    public void UpdateAdditionalInfoType(UpdateAdditionalInfoValueObjectArgs args) =>
        AdditionalInfo = AdditionalInfo
            .Select(a => a.AdditionalInfoTypeId == args.AdditionalInfoTypeId
                ? a with { AdditionalInfoTypeName = args.AdditionalInfoTypeName, ValidationRegex = args.ValidationRegex, Obligatoriness = args.Obligatoriness }
                : a)
            .ToList();

    /// <summary>
    /// The passed list itself becomes the branch's list, with no copy and no check for duplicates.
    /// </summary>
    public void SetCoveragePlans(List<BranchCoveragePlanValueObject> coveragePlans) => CoveragePlans = coveragePlans;

    /// <summary>
    /// Keeps RegionId and swaps only the four names.
    /// </summary>
    public void SetRegionNames(string regionName, string cityName, string stateName, string countryName) =>
        Region = Region with { RegionName = regionName, CityName = cityName, StateName = stateName, CountryName = countryName };

    /// <summary>
    /// The new location takes the branch Id and has no id of its own until it is saved.
    /// </summary>
    public BranchHISLocationsEntity AddHISLocation(string hisLocationName, int priority)
    {
        var hisLocation = new BranchHISLocationsEntity(Id, hisLocationName, priority);
        HISLocations.Add(hisLocation);
        return hisLocation;
    }

    /// <summary>
    /// As with HIS locations, the unit takes the branch Id and gets its own id only on save.
    /// </summary>
    public BranchTestingUnitEntity AddTestingUnit(string name, Dictionary<Guid, string>? users)
    {
        var testingUnit = new BranchTestingUnitEntity(Id, name, users);
        TestingUnits.Add(testingUnit);
        return testingUnit;
    }

    // A user already at the branch keeps one entry, with the new user name.
    public void AddUser(Guid userId, string userName) =>
        BranchUsers = BranchUsers.Where(u => u.UserId != userId).Append(new BranchUserValueObject(Id, userId, userName)).ToList();
}
