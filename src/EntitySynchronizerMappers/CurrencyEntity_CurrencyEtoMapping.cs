/*
 * Copies a currency entity, including its exchange rate and its default and active flags, into a
 * currency transfer object, either new or by overwriting and returning a given one.
 */
using gardenor.lims.adminpanel.Currency;
using Volo.Abp.DependencyInjection;
using Volo.Abp.ObjectMapping;

namespace gardenor.lims.adminpanel.EntitySynchronizerMappers;

public class CurrencyEntity_CurrencyEtoMapping : IObjectMapper<CurrencyEntity, CurrencyEto>, ITransientDependency
{

    public CurrencyEto Map(CurrencyEntity source)
    {
        return new CurrencyEto()
        {
            Id = source.Id,
            TenantId = source.TenantId,
            Name = source.Name,
            Code = source.Code,
            Description = source.Description,
            ExchangeRate = source.ExchangeRate,
            IsDefault = source.IsDefault,
            EntityVersion = source.EntityVersion,
            IsActive = source.IsActive
        };
    }

    /// <summary>
    /// Every field is reassigned, so the returned destination matches the source completely.
    /// ExchangeRate, IsDefault and IsActive pass through as stored, with no conversion. A new
    /// transfer object field needs a line here and in the creating overload.
    /// </summary>
    public CurrencyEto Map(CurrencyEntity source, CurrencyEto destination)
    {
        destination.Id = source.Id;
        destination.TenantId = source.TenantId;
        destination.Name = source.Name;
        destination.Code = source.Code;
        destination.Description = source.Description;
        destination.ExchangeRate = source.ExchangeRate;
        destination.IsDefault = source.IsDefault;
        destination.EntityVersion = source.EntityVersion;
        destination.IsActive = source.IsActive;
        return destination;
    }
}
