/*
 * A paged, sorted request for the log entries of one coverage plan.
 */
namespace gardenor.lims.adminpanel.CoveragePlan;

public class CoveragePlanLogGetListDto : PagedAndSortedResultRequestDto
{
    public Guid CoveragePlanId { get; set; }
}
