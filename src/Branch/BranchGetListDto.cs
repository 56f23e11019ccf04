/*
 * Paged and sorted request for a branch list, with optional filters on the branch's own fields,
 * its region, its default provider and plan, and the ids of its testing units and HIS locations.
 */
namespace gardenor.lims.adminpanel.Branch;

public class BranchGetListDto : PagedAndSortedResultRequestDto
{
    public List<Guid>? BranchIds { get; set; }

    public string? BranchCode { get; set; }

    public string? Name { get; set; }

    public string? Address { get; set; }

    public bool? ActiveStatus { get; set; }

    public bool? LinkToAllPricePlans { get; set; }

    public Guid? RegionId { get; set; }

    public string? RegionName { get; set; }

    public string? CityName { get; set; }

    public string? StateName { get; set; }

    public string? CountryName { get; set; }

    public Guid? InsuranceProviderId { get; set; }

    public string? InsuranceProviderName { get; set; }

    public Guid? CovergePlanId { get; set; }

    public string? CovergePlanName { get; set; }

    /// <summary>
    /// Testing unit and HIS location ids are long, like the keys of those entities.
    /// </summary>
    public List<long>? TestingUnitIds { get; set; }

    public List<long>? HISLocationIds { get; set; }
}
