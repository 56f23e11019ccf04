using gardenor.lims.adminpanel.Args.AdditionalInfo;

namespace gardenor.lims.adminpanel.Args.Branch;

/// <summary>
/// The full new set of a branch's additional info fields.
/// </summary>
public class AddAdditionalInfoToBranchArgs
{
    public Guid BranchId { get; set; }

    public string BranchCode { get; set; }

    public List<AdditionalInfoValueObjectArgs> AdditionalInfo { get; set; }
}
