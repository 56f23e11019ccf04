namespace gardenor.lims.adminpanel.Currency;

/// <summary>
/// A currency as its entity change events carry it to other services.
/// </summary>
public class CurrencyEto
{
    public Guid Id { get; set; }

    public Guid? TenantId { get; set; }

    public string Name { get; set; }

    public string Code { get; set; }

    public string Description { get; set; }

    public decimal ExchangeRate { get; set; }

    public bool IsDefault { get; set; }

    public int EntityVersion { get; set; }

    public bool IsActive { get; set; }
}
