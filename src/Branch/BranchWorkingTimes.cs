namespace gardenor.lims.adminpanel.Branch;

/// <summary>
/// An opening and closing time ("hh:mm") on one day of the week, as a branch is given it.
/// </summary>
public class BranchWorkingTimes
{
    public byte Day { get; set; }

    public string Start { get; set; }

    public string End { get; set; }

    public BranchWorkingTimes(byte day, string start, string end)
    {
        Day = day;
        Start = start;
        End = end;
    }
}
