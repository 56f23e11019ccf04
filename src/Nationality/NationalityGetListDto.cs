/*
 * A paged and sorted request for nationalities, with an optional Name filter.
 */
namespace gardenor.lims.adminpanel.Nationality;

public class NationalityGetListDto : PagedAndSortedResultRequestDto
{
    public string? Name { get; set; }
}
