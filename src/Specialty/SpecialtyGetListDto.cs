/*
 * Paged, sorted specialty list request with an optional name filter.
 */
namespace gardenor.lims.adminpanel.Specialty;

public class SpecialtyGetListDto : PagedAndSortedResultRequestDto
{
    public string? Name { get; set; }
}
