/*
 * The coverage plan reference inside plan service input: id, code, name and the plan's
 * synchronization lock flag.
 */
namespace gardenor.lims.adminpanel.Args.CoveragePlanService;

public class CreateUpdateCoveragePlanValueObjectArgs
{
    public Guid Id { get; set; }

    public string Code { get; set; }

    public string Name { get; set; }

    public bool LockSynchronization { get; set; }
}
