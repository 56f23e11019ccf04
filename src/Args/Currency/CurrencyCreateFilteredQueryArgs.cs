/*
 * Currency query filters. Every member is nullable, so code, name, description and each flag can
 * be left unset.
 */
namespace gardenor.lims.adminpanel.Args.Currency;

public class CurrencyCreateFilteredQueryArgs
{
    public string? Code { get; set; }

    public string? Name { get; set; }

    public string? Description { get; set; }

    public bool? IsActive { get; set; }

    public bool? IsDefault { get; set; }
}
