namespace gardenor.lims.adminpanel.Branch;

/// <summary>
/// A user who works at a branch, with a copy of the user name.
/// </summary>
public record BranchUserValueObject(Guid BranchId, Guid UserId, string UserName);
