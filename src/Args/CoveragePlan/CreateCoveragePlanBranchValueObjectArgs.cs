/*
 * Pairs one coverage plan with one branch, and copies the branch's code, name and active flag
 * beside their ids.
 */
namespace gardenor.lims.adminpanel.Args.CoveragePlan;

public class CreateCoveragePlanBranchValueObjectArgs
{
    public Guid CoveragePlanId { get; set; }

    public string CoveragePlanCode { get; set; }

    public Guid BranchId { get; set; }

    public string BranchCode { get; set; }

    public string BranchName { get; set; }

    public bool BranchActive { get; set; }
}
