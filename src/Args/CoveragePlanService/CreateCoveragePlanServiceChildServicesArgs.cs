/*
 * Names one child service of a coverage plan service by id and name.
 */
namespace gardenor.lims.adminpanel.Args.CoveragePlanService;

public class CreateCoveragePlanServiceChildServicesArgs
{
    public Guid ServiceId { get; set; }

    public string ServiceName { get; set; }
}
