namespace gardenor.lims.adminpanel.IdentityType;

public class IdentityTypeGetListDto : PagedAndSortedResultRequestDto
{
    /// <summary>
    /// Substring filter on the name; a null or blank value lists all.
    /// </summary>
    public string? Name { get; set; }
}
