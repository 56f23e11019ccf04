namespace gardenor.lims.adminpanel.Localization;

/// <summary>
/// Marks the adminpanel strings in Localization/adminpanelResource.resx.
/// </summary>
public class adminpanelResource
{
}
