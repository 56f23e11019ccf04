namespace gardenor.lims.adminpanel.Args.Branch;

/// <summary>
/// The full new set of a branch's working times: day of the week with opening and closing time.
/// </summary>
public class AddWorkingTimesToBranchArgs
{
    public Guid BranchId { get; set; }

    public string BranchCode { get; set; }

    public List<(byte day, TimeSpan start, TimeSpan end)> WorkingTimes { get; set; }
}
