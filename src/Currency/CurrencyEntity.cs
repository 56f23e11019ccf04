/*
 * Tenant-scoped, versioned currency aggregate whose fields change only through Create and Update,
 * each of which copies every field from its args.
 */
using gardenor.lims.adminpanel.Args.Currency;
using Volo.Abp.Auditing;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace gardenor.lims.adminpanel.Currency;

public class CurrencyEntity : AggregateRoot<Guid>, IMultiTenant, IHasEntityVersion
{
    /// <summary>
    /// Neither Create nor Update sets TenantId or EntityVersion; both have private setters only.
    /// </summary>
    public Guid? TenantId { get; private set; }

    public int EntityVersion { get; private set; }

    public string Code { get; private set; }

    public string Name { get; private set; }

    public decimal ExchangeRate { get; private set; }

    public string Description { get; private set; }

    public bool IsDefault { get; private set; }

    public bool IsActive { get; private set; }

    /// <summary>
    /// Parameterless constructor for materializing stored rows.
    /// </summary>
    private CurrencyEntity()
    {
    }

    private CurrencyEntity(CreateCurrencyArgs args) : base(args.Id)
    {
        Code = args.Code;
        Name = args.Name;
        ExchangeRate = args.ExchangeRate;
        Description = args.Description;
        IsDefault = args.IsDefault;
        IsActive = args.IsActive;
    }

    public static CurrencyEntity Create(CreateCurrencyArgs args) => new(args);

    /// <summary>
    /// Overwrites all six fields, so args must carry the current values for the ones that should
    /// stay the same.
    /// </summary>
    public void Update(UpdateCurrencyArgs args)
    {
        Code = args.Code;
        Name = args.Name;
        ExchangeRate = args.ExchangeRate;
        Description = args.Description;
        IsDefault = args.IsDefault;
        IsActive = args.IsActive;
    }
}
