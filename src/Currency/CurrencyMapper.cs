/*
 * Static extension methods copy fields between currency entities, DTOs and the argument objects
 * the manager consumes. Create args get their id from the caller, while update args carry none
 * because the entity to change is passed separately.
 */
using gardenor.lims.adminpanel.Args.Currency;

namespace gardenor.lims.adminpanel.Currency;

public static class CurrencyMapper
{
    /// <summary>
    /// The values are passed positionally, so their order must match the CurrencyDto constructor's
    /// parameter order.
    /// </summary>
    public static CurrencyDto ToCurrencyDto(this CurrencyEntity source)
    {
        return new CurrencyDto(source.Id, source.Code, source.Name, source.ExchangeRate, source.Description, source.IsDefault, source.IsActive);
    }

    public static CurrencyCreateFilteredQueryArgs ToCurrencyCreateFilteredQueryArgs(this CurrencyGetListDto source)
    {
        // ExchangeRate is not a filter field. Sorting and paging are applied by the caller after
        // filtering.
        return new CurrencyCreateFilteredQueryArgs()
        {
            Code = source.Code,
            Name = source.Name,
            Description = source.Description,
            IsActive = source.IsActive,
            IsDefault = source.IsDefault
        };
    }

    public static UpdateCurrencyArgs ToUpdateCurrencyArgs(this CreateUpdateCurrencyDto source)
    {
        return new UpdateCurrencyArgs()
        {
            Code = source.Code,
            Name = source.Name,
            ExchangeRate = source.ExchangeRate,
            Description = source.Description,
            IsActive = source.IsActive,
            IsDefault = source.IsDefault
        };

    }

    public static CreateCurrencyArgs ToCreateCurrencyArgs(this CreateUpdateCurrencyDto source, Guid id)
    {
        return new CreateCurrencyArgs()
        {
            Id = id,
            Code = source.Code,
            Name = source.Name,
            ExchangeRate = source.ExchangeRate,
            Description = source.Description,
            IsActive = source.IsActive,
            IsDefault = source.IsDefault
        };

    }
}
