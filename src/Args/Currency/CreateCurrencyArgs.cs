/*
 * Has the same members as UpdateCurrencyArgs plus a Guid Id, but does not derive from that class.
 */
namespace gardenor.lims.adminpanel.Args.Currency;

public class CreateCurrencyArgs
{
    public Guid Id { get; set; }

    public string Code { get; set; }

    public string Name { get; set; }

    public decimal ExchangeRate { get; set; }

    public string Description { get; set; }

    public bool IsActive { get; set; }

    public bool IsDefault { get; set; }
}
