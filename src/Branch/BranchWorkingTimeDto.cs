namespace gardenor.lims.adminpanel.Branch;

/// <summary>
/// A branch's opening and closing time ("hh:mm") on one day of the week.
/// </summary>
public class BranchWorkingTimeDto
{
    public Guid BranchId { get; set; }

    public string BranchCode { get; set; }

    public byte Day { get; set; }

    public string Start { get; set; }

    public string End { get; set; }

    public BranchWorkingTimeDto(Guid branchId, string branchCode, byte day, string start, string end)
    {
        BranchId = branchId;
        BranchCode = branchCode;
        Day = day;
        Start = start;
        End = end;
    }
}
