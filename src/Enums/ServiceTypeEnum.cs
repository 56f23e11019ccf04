namespace gardenor.lims.adminpanel.Enums;

/// <summary>
/// The kind of a lab service. The values are GLAB's analysis types, as the service is sent to GLAB
/// with its type cast to int; External services are not kept in GLAB.
/// </summary>
public enum ServiceTypeEnum
{
    Laboratory = 1,
    External = 2,
    Pathology = 3
}
