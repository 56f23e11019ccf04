using gardenor.lims.adminpanel.Args.CoveragePlan;

namespace gardenor.lims.adminpanel.CoveragePlan;

/// <summary>
/// A branch that a coverage plan is allowed at, with a copy of its code, name and active status.
/// </summary>
public record CoveragePlanBranchValueObject(Guid CoveragePlanId, string? CoveragePlanCode, Guid BranchId, string BranchCode, string BranchName,
    bool BranchActive)
{
    public static CoveragePlanBranchValueObject Create(CreateCoveragePlanBranchValueObjectArgs args) =>
        new(args.CoveragePlanId, args.CoveragePlanCode, args.BranchId, args.BranchCode, args.BranchName, args.BranchActive);
}
