namespace gardenor.lims.adminpanel.Enums;

/// <summary>
/// The kind of an organization; this service only stores and filters the value.
/// </summary>
public enum OrganizationTypeEnum
{
}
