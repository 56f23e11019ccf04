/*
 * Paged, sorted state list request for one country, optionally narrowed by state name.
 */
namespace gardenor.lims.adminpanel.State;

public class StateGetListDto : PagedAndSortedResultRequestDto
{
    public Guid CountryId { get; set; }

    public string? StateName { get; set; }
}
