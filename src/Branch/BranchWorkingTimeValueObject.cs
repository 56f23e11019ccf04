namespace gardenor.lims.adminpanel.Branch;

/// <summary>
/// A branch's opening and closing time on one day of the week.
/// </summary>
public record BranchWorkingTimeValueObject(Guid BranchId, string BranchCode, byte Day, TimeSpan Start, TimeSpan End);
