/*
 * Paged, sorted list request for insurance providers, narrowed by ids, code or name.
 */
namespace gardenor.lims.adminpanel.InsuranceProvider;

public class InsuranceProviderGetListDto : PagedAndSortedResultRequestDto
{
    public List<Guid>? Ids { get; set; }

    public string? Code { get; set; }

    public string? Name { get; set; }
}
