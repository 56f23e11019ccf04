namespace gardenor.lims.adminpanel.Enums;

/// <summary>
/// The kind of a price list or coverage plan log entry.
/// </summary>
public enum LogTypeEnum
{
    Service = 1,
    ActionLog = 2
}
