namespace gardenor.lims.adminpanel.Branch;

public class CreateBranchDto : UpdateBranchDto
{
    // The branch's GLAB id, when a migration brings a branch that GLAB has already.
    public int? LisBranchId { get; set; }
}
