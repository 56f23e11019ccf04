/*
 * Paged request for a branch's coverage plans, with optional provider, plan id and name filters.
 */
namespace gardenor.lims.adminpanel.Branch;

public class BranchCoveragePlanGetListDto : PagedResultRequestDto
{
    public Guid BranchId { get; set; }

    public Guid? InsuranceProviderId { get; set; }

    public List<Guid>? CoveragePlanIds { get; set; }

    public string? CoveragePlanName { get; set; }
}
