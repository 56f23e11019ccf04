/*
 * One allowed branch of a coverage plan as returned to callers, mirroring
 * CoveragePlanBranchValueObject field by field, with the plan's code and the branch's code, name
 * and active flag set through the constructor.
 */
namespace gardenor.lims.adminpanel.CoveragePlan;

public class CoveragePlanBranchDto
{
    public Guid CoveragePlanId { get; set; }

    public string CoveragePlanCode { get; set; }

    public Guid BranchId { get; set; }

    public string BranchCode { get; set; }

    public string BranchName { get; set; }

    public bool BranchActive { get; set; }

    public CoveragePlanBranchDto(Guid coveragePlanId, string coveragePlanCode, Guid branchId, string branchCode,
        string branchName, bool branchActive)
    {
        CoveragePlanId = coveragePlanId;
        CoveragePlanCode = coveragePlanCode;
        BranchId = branchId;
        BranchCode = branchCode;
        BranchName = branchName;
        BranchActive = branchActive;
    }
}
