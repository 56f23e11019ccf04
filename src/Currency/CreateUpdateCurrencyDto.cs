/*
 * Input fields for creating or updating a currency: code, name, exchange rate, description and two
 * flags.
 */
namespace gardenor.lims.adminpanel.Currency;

public class CreateUpdateCurrencyDto
{
    public string Code { get; set; }

    public string Name { get; set; }

    public decimal ExchangeRate { get; set; }

    public string Description { get; set; }

    public bool IsActive { get; set; }

    public bool IsDefault { get; set; }
}
