/*
 * Paging, sorting and optional filters for listing currencies by code, name, description and
 * flags.
 */
namespace gardenor.lims.adminpanel.Currency;

public class CurrencyGetListDto : PagedAndSortedResultRequestDto
{
    public string? Code { get; set; }

    public string? Name { get; set; }

    public string? Description { get; set; }

    public bool? IsActive { get; set; }

    public bool? IsDefault { get; set; }
}
