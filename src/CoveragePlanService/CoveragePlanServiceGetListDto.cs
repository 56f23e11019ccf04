/*
 * Paging, sorting and filter input for listing the priced services of one coverage plan.
 */
namespace gardenor.lims.adminpanel.CoveragePlanService;

public class CoveragePlanServiceGetListDto : PagedAndSortedResultRequestDto
{
    public Guid CoveragePlanId { get; set; }

    public List<Guid>? ServiceIds { get; set; }

    public string? Name { get; set; }

    public bool? IsActive { get; set; }
}
