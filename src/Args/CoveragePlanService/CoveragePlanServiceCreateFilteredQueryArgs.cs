/*
 * Query filters for one coverage plan's services: the plan id is not nullable, and the other
 * filters can be null.
 */
namespace gardenor.lims.adminpanel.Args.CoveragePlanService;

public class CoveragePlanServiceCreateFilteredQueryArgs
{
    public Guid CoveragePlanId { get; set; }

    public List<Guid>? ServiceIds { get; set; }

    public string? Name { get; set; }

    public bool? IsActive { get; set; }
}
