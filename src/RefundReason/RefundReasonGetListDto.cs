/*
 * Paging and sorting input with an optional text filter.
 */
namespace gardenor.lims.adminpanel.RefundReason;

public class RefundReasonGetListDto : PagedAndSortedResultRequestDto
{
    public string? Text { get; set; }
}
