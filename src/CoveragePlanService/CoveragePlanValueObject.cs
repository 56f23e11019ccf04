namespace gardenor.lims.adminpanel.CoveragePlanService;

/// <summary>
/// The coverage plan a priced service is on, with a copy of its code, name and lock.
/// </summary>
public record CoveragePlanValueObject(Guid Id, string? Code, string Name, bool LockSynchronization);
