/*
 * A paged, sorted request for coverage plans, with optional provider, name, id and currency
 * filters.
 */
namespace gardenor.lims.adminpanel.CoveragePlan;

public class CoveragePlanGetListDto : PagedAndSortedResultRequestDto
{
    public Guid? ProviderId { get; set; }

    public string? Name { get; set; }

    public List<Guid>? Ids { get; set; }

    public Guid? CurrencyId { get; set; }
}
