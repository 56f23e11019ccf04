namespace gardenor.lims.adminpanel.CoveragePlan;

/// <summary>
/// The requirements form linked to a coverage plan, with a copy of its name.
/// </summary>
public record CoveragePlanLinkedRequirementsFormValueObject(Guid LinkedRequirementsFormId, string? LinkedRequirementsFormName);
