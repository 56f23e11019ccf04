/*
 * Carries a branch outward with its region, optional default insurance provider and default
 * coverage plan, and its lists of additional info, working times, testing units, HIS locations and
 * linked coverage plans, each as its own DTO. The constructor sets every property from its
 * arguments in order. InsuranceProvider and CoveragePlan may be null, and the lists are stored as
 * passed.
 */
using gardenor.lims.adminpanel.Branch.TestingUnit;

namespace gardenor.lims.adminpanel.Branch;

public class BranchDto : EntityDto<Guid>
{
    public string BranchCode { get; set; }

    public string Name { get; set; }

    public string Address { get; set; }

    /// <summary>
    /// Latitude and longitude are decimal values, the same type the entity keeps.
    /// </summary>
    public decimal Latitude { get; set; }

    public decimal Longitude { get; set; }

    public bool ActiveStatus { get; set; }

    public bool LinkToAllPricePlans { get; set; }

    public BranchRegionDto Region { get; set; }

    public BranchInsuranceProviderDto? InsuranceProvider { get; set; }

    /// <summary>
    /// The single default plan, separate from the CoveragePlans list of plans linked to the branch.
    /// </summary>
    public BranchCoveragePlanDto? CoveragePlan { get; set; }

    public List<BranchAdditionalInfoDto> AdditionalInfo { get; set; }

    public List<BranchWorkingTimeDto> WorkingTimes { get; set; }

    public List<BranchTestingUnitDto> TestingUnits { get; set; }

    public List<BranchHISLocationDto> HISLocations { get; set; }

    public List<BranchLinkedCoveragePlanDto> CoveragePlans { get; set; }

    public BranchDto(Guid id, string branchCode, string name, string address, decimal latitude, decimal longitude, bool activeStatus,
        bool linkToAllPricePlans, BranchRegionDto region, BranchInsuranceProviderDto? insuranceProvider, BranchCoveragePlanDto? coveragePlan,
        List<BranchAdditionalInfoDto> additionalInfo, List<BranchWorkingTimeDto> workingTimes, List<BranchTestingUnitDto> testingUnits,
        List<BranchHISLocationDto> hisLocations, List<BranchLinkedCoveragePlanDto> coveragePlans)
    {
        Id = id;
        BranchCode = branchCode;
        Name = name;
        Address = address;
        Latitude = latitude;
        Longitude = longitude;
        ActiveStatus = activeStatus;
        LinkToAllPricePlans = linkToAllPricePlans;
        Region = region;
        InsuranceProvider = insuranceProvider;
        CoveragePlan = coveragePlan;
        AdditionalInfo = additionalInfo;
        WorkingTimes = workingTimes;
        TestingUnits = testingUnits;
        HISLocations = hisLocations;
        CoveragePlans = coveragePlans;
    }
}
