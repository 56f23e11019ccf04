namespace gardenor.lims.adminpanel.Enums;

/// <summary>
/// How far an additional info field must be filled in on one kind of record; the code names only
/// Optional, the value used for kinds of record that it does not know.
/// </summary>
public enum ObligatorinessEnum
{
    Optional
}
