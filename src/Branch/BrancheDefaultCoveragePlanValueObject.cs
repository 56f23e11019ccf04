namespace gardenor.lims.adminpanel.Branch;

/// <summary>
/// A branch's default coverage plan, with a copy of its name.
/// </summary>
public record BrancheDefaultCoveragePlanValueObject(Guid CoveragePlanId, string? CovreagePlanName);
