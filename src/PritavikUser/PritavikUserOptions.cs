namespace gardenor.lims.adminpanel.PritavikUser;

/// <summary>
/// The system user that background work acts as.
/// </summary>
public class PritavikUserOptions
{
    public Guid Id { get; set; }

    public string UserName { get; set; } = string.Empty;
}
