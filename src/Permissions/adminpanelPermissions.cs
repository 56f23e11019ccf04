namespace gardenor.lims.adminpanel.Permissions;

/// <summary>
/// Permission names of the admin panel.
/// </summary>
public static class adminpanelPermissions
{
    public static class Regions
    {
        public const string Create = "Adminpanel.Regions.Create";
        public const string Update = "Adminpanel.Regions.Update";
    }
}
