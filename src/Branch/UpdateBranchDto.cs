namespace gardenor.lims.adminpanel.Branch;

/// <summary>
/// A branch's details; its working times and additional info replace the ones it has, and none
/// removes them.
/// </summary>
public class UpdateBranchDto
{
    public string Name { get; set; }

    public string Address { get; set; }

    public decimal Latitude { get; set; }

    public decimal Longitude { get; set; }

    public bool ActiveStatus { get; set; }

    public bool LinkToAllPricePlans { get; set; }

    public Guid RegionId { get; set; }

    public string RegionName { get; set; }

    public string CityName { get; set; }

    public string StateName { get; set; }

    public string CountryName { get; set; }

    public Guid? InsuranceProviderId { get; set; }

    public string? InsuranceProviderName { get; set; }

    public Guid? CoveragePlanId { get; set; }

    public string? CoveragePlanName { get; set; }

    public List<BranchWorkingTimes>? WorkingTimes { get; set; }

    public List<AdditionalInfoDtoForValueObject>? AdditionalInfo { get; set; }
}
