/*
 * Exposes currency reads and writes as application endpoints, wrapping every outcome in a
 * FluentResults result converted with ToResultDto. Create and update first check the exchange rate
 * against the default flag. A default currency must have a rate of exactly 1 and any other
 * currency a rate above 0. Loading, querying and persisting go through CurrencyManager, and the
 * mapping to and from DTOs goes through the CurrencyMapper extensions.
 */
using Volo.Abp.Application.Dtos;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Users;
using Volo.Abp.Account;
using Volo.Abp.Identity;
using Volo.Abp.PermissionManagement;
using Volo.Abp.SettingManagement;
using Volo.Abp.TenantManagement;
using System.Data.Common;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Volo.Abp.FeatureManagement;
using Microsoft.Extensions.Localization;
using Volo.Abp.Threading;
using Microsoft.EntityFrameworkCore;
using gardenor.lims.shared;
using Volo.Abp.EventBus;
using Volo.Abp.EventBus.Local;
using Volo.Abp.Guids;
using System.ComponentModel.DataAnnotations;
using System.Collections.Concurrent;
using Volo.Abp.Uow;
using Volo.Abp.EventBus.Distributed;
using gardenor.lims.adminpanel.Args.Currency;
using gardenor.lims.adminpanel.PagedResultToSelectTwo;
using gardenor.lims.adminpanel.Localization;
using FluentResults;




namespace gardenor.lims.adminpanel.Currency;

public class CurrencyAppService : ApplicationService, ICurrencyAppService
{
    private readonly ICurrencyManager CurrencyManager;

    private readonly IStringLocalizer<adminpanelResource> Localizer;

    public CurrencyAppService(
        ICurrencyManager currencyManager,
        IStringLocalizer<adminpanelResource> localizer

        )
    {
        CurrencyManager = currencyManager;
        Localizer = localizer;

    }
    public async Task<ResultDto<CurrencyDto>> GetAsync(Guid id)
    {
        // The lookup result's Value is read without checking IsFailed, and FluentResults throws
        // when Value is read from a failed result.
        var result = await CurrencyManager.GetAsync(id);
        return Result.Ok(result.Value.ToCurrencyDto()).ToResultDto();

    }

    public async Task<ResultDto<PagedResultDto<CurrencyDto>>> GetListAsync(CurrencyGetListDto input)
    {
        var currencyQuery = await CurrencyManager.CreateFilteredQuery(input.ToCurrencyCreateFilteredQueryArgs());

        // The count is taken before sorting and paging, so it covers every filtered row. With 45
        // matches, SkipCount 20 and MaxResultCount 10, the page holds 10 items while TotalCount is
        // 45.
        var totalCount = await AsyncExecuter.CountAsync(currencyQuery.Value);

        // The reordered query is wrapped in Result.Ok again so it fits the variable's Result type.
        currencyQuery = Result.Ok(currencyQuery.Value.ApplySorting(input.Sorting));

        currencyQuery = Result.Ok(currencyQuery.Value.ApplyPaging(input.SkipCount, input.MaxResultCount));
        var entities = await AsyncExecuter.ToListAsync(currencyQuery.Value);
        var dtos = new PagedResultDto<CurrencyDto>
        {
            Items = entities!.Select(x => x.ToCurrencyDto()).ToList(),
            TotalCount = totalCount
        };

        return Result.Ok(dtos).ToResultDto();
    }

    public async Task<ResultDto<List<SelectTwoDto<Guid>>>> GetCurrenciesSelectTwoListAsync()
    {

        var currencyQuery = await CurrencyManager.GetQueryableAsync();

        // Only id and name are projected inside the query, and no filter is applied here beyond
        // what the manager's queryable already holds.
        var items = await currencyQuery
               .Select(c => new SelectTwoDto<Guid>(c.Id) { Text = c.Name })
               .ToListAsync();


        return Result.Ok(items).ToResultDto();

    }
    public async Task<ResultDto<CurrencyDto>> CreateAsync(CreateUpdateCurrencyDto input)
    {
        // The default-flag check runs first. IsDefault true with rate 1.5 fails with the 419
        // message, IsDefault false with rate 0 fails with 418, and IsDefault false with rate 0.5
        // passes both.
        if (NotValidExchangeRateForDefault(input.IsDefault, input.ExchangeRate))
            return Result.Fail<CurrencyDto>(Localizer["ErrorCode:Adminpanel:419"]).ToResultDto<CurrencyDto>();

        if (NotValidExchangeRateForNotDefault(input.IsDefault, input.ExchangeRate))
            return Result.Fail<CurrencyDto>(Localizer["ErrorCode:Adminpanel:418"]).ToResultDto<CurrencyDto>();

        // The new id is generated here and travels into the entity through the create args.
        var currencyEntity = CurrencyEntity.Create(input.ToCreateCurrencyArgs(GuidGenerator.Create()));

        var entity = await CurrencyManager.CreateAsync(currencyEntity);

        if (entity.IsFailed)
        {
            // Errors from the manager are passed through unchanged rather than replaced with a
            // localized message.
            return Result.Fail<CurrencyDto>(entity.Errors).ToResultDto<CurrencyDto>();
        }

        return Result.Ok(entity.ValueOrDefault.ToCurrencyDto()).ToResultDto();
    }

    public async Task<ResultDto<CurrencyDto>> UpdateAsync(Guid id, CreateUpdateCurrencyDto input)
    {
        if (NotValidExchangeRateForDefault(input.IsDefault, input.ExchangeRate))
            return Result.Fail<CurrencyDto>(Localizer["ErrorCode:Adminpanel:419"]).ToResultDto<CurrencyDto>();

        if (NotValidExchangeRateForNotDefault(input.IsDefault, input.ExchangeRate))
            return Result.Fail<CurrencyDto>(Localizer["ErrorCode:Adminpanel:418"]).ToResultDto<CurrencyDto>();


        // The rate checks above run before the currency is loaded. Value is again read without
        // checking IsFailed.
        var currencyEntity = (await CurrencyManager.GetAsync(id)).Value;

        var entity = await CurrencyManager.UpdateAsync(currencyEntity, input.ToUpdateCurrencyArgs());

        if (entity.IsFailed)
        {
            return Result.Fail<CurrencyDto>(entity.Errors).ToResultDto<CurrencyDto>();
        }

        return Result.Ok(entity.ValueOrDefault.ToCurrencyDto()).ToResultDto();
    }


    public async Task<ResultDto> DeleteAsync(Guid id)
    {

        // Any result of the delete is discarded, so the method reports success unless the call
        // throws.
        await CurrencyManager.DeleteAsync(id);

        return Result.Ok().ToResultDto();
    }

    /// <summary>
    /// This holds only for a default currency, and any rate other than exactly 1 makes it true, for
    /// example 0.99 or 2.
    /// </summary>
    private bool NotValidExchangeRateForDefault(bool isDefault, decimal exchangeRate) => isDefault && exchangeRate != 1;

    /// <summary>
    /// This holds only for a non-default currency, and zero and negative rates make it true.
    /// </summary>
    private bool NotValidExchangeRateForNotDefault(bool isDefault, decimal exchangeRate) => !isDefault && exchangeRate <= 0;
}
