/*
 * Holds the editable fields of a branch. The region and its city, state and country are carried as
 * names beside the region id.
 */
namespace gardenor.lims.adminpanel.Args.Branch;

public class UpdateBranchArgs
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

    /// <summary>
    /// Nullable, unlike RegionId, so a branch can be sent with no insurance provider or coverage
    /// plan.
    /// </summary>
    public Guid? InsuranceProviderId { get; set; }

    public string? InsuranceProviderName { get; set; }

    public Guid? CoveragePlanId { get; set; }

    public string? CoveragePlanName { get; set; }
}
