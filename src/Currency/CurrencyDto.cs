/*
 * A currency as returned to clients, with its id; every field is set through the constructor.
 */
namespace gardenor.lims.adminpanel.Currency;

public class CurrencyDto : EntityDto<Guid>
{
    public string Code { get; set; }

    public string Name { get; set; }

    public decimal ExchangeRate { get; set; }

    public string Description { get; set; }

    public bool IsDefault { get; set; }

    public bool IsActive { get; set; }

    /// <summary>
    /// Arguments are positional and isDefault comes before isActive, so swapping the two bools
    /// still compiles.
    /// </summary>
    public CurrencyDto(Guid id, string code, string name, decimal exchangeRate, string description, bool isDefault, bool isActive)
    {
        Id = id;
        Code = code;
        Name = name;
        ExchangeRate = exchangeRate;
        Description = description;
        IsDefault = isDefault;
        IsActive = isActive;
    }
}
