using gardenor.lims.adminpanel.Enums;

namespace gardenor.lims.adminpanel.CoveragePlanService;

/// <summary>
/// The service a coverage plan price is for, with a copy of its codes, name, type and flags.
/// </summary>
public record CoveragePlanServiceValueObject(Guid Id, string Code, string HISCode, string Name, ServiceTypeEnum ServiceType,
    bool IsPrintable, bool IsProfile, bool IsActive);
