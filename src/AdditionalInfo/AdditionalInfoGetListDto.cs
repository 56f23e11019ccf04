/*
 * Paged, sorted list request for the additional info fields of one record.
 */
namespace gardenor.lims.adminpanel.AdditionalInfo;

public class AdditionalInfoGetListDto : PagedAndSortedResultRequestDto
{
    public Guid EntityTypeId { get; set; }
}
