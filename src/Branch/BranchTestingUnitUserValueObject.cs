namespace gardenor.lims.adminpanel.Branch;

/// <summary>
/// A user of a branch's testing unit, with a copy of the user name.
/// </summary>
public record BranchTestingUnitUserValueObject(long TestingUnitId, Guid UserId, string UserName);
