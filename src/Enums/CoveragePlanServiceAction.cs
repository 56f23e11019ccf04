namespace gardenor.lims.adminpanel.Enums;

/// <summary>
/// What saving a coverage plan's priced services does to the ones it already has: keep them, replace
/// them all, or update and add without removing any.
/// </summary>
public enum CoveragePlanServiceAction
{
    None,
    DeleteAdd,
    UpdateOnly
}
