/*
 * Branch creation input: every update field, plus a Guid Id.
 */
namespace gardenor.lims.adminpanel.Args.Branch;

public class CreateBranchArgs : UpdateBranchArgs
{
    public Guid Id { get; set; }
}
