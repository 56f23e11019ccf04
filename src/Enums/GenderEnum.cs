namespace gardenor.lims.adminpanel.Enums;

/// <summary>
/// A patient's gender; the values are GLAB's, as its patient events send them as numbers.
/// </summary>
public enum GenderEnum
{
}
