/*
 * Paging and sorting input with an optional name filter.
 */
namespace gardenor.lims.adminpanel.PatientLocation;

public class PatientLocationGetListDto : PagedAndSortedResultRequestDto
{
    public string? Name { get; set; }
}
