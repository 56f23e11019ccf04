/*
 * Paged, sorted request for the log entries of one insurance provider.
 */
namespace gardenor.lims.adminpanel.InsuranceProvider;

public class InsuranceProviderLogsGetListDto : PagedAndSortedResultRequestDto
{
    public Guid InsuranceProviderId { get; set; }
}
