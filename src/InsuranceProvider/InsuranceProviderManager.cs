/*
 * Wraps the insurance provider repository in FluentResults, and its private FindAsync turns a miss
 * by code, user id or id into a localized failure. Create, update, activate and deactivate append
 * a log entry to the entity before the save that stores it. Code, user, additional info and
 * address changes save without one. Update and delete save first and then publish a local event
 * whose tenant id falls back to Guid.Empty. CreateFilteredQuery and GetQueryableAsync return
 * queries not yet run, for the caller to page and sort.
 */
using System.Linq.Expressions;
using FluentResults;
using gardenor.lims.adminpanel.Args.AdditionalInfo;
using gardenor.lims.adminpanel.Args.InsuranceProvider;
using gardenor.lims.adminpanel.Enums;
using gardenor.lims.adminpanel.LocalEventArgs.InsuranceProvider;
using gardenor.lims.adminpanel.Localization;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.EventBus.Local;
using Volo.Abp.Users;

namespace gardenor.lims.adminpanel.InsuranceProvider;

/// <summary>
/// Keeps insurance providers and their log; an update or a delete raises the local event that
/// carries it on to the provider's coverage plans.
/// </summary>
public class InsuranceProviderManager : IInsuranceProviderManager, ITransientDependency
{
    private readonly IRepository<InsuranceProviderEntity, Guid> InsuranceProviderRepository;
    private readonly IStringLocalizer<adminpanelResource> Localizer;
    private readonly ILocalEventBus LocalEventBus;
    private readonly ICurrentUser CurrentUser;

    public InsuranceProviderManager(IRepository<InsuranceProviderEntity, Guid> insuranceProviderRepository,
        IStringLocalizer<adminpanelResource> localizer, ILocalEventBus localEventBus, ICurrentUser currentUser)
    {
        InsuranceProviderRepository = insuranceProviderRepository;
        Localizer = localizer;
        LocalEventBus = localEventBus;
        CurrentUser = currentUser;
    }

    // An unknown id throws EntityNotFoundException from the repository.
    public async Task<Result<InsuranceProviderEntity>> GetAsync(Guid id) => Result.Ok(await InsuranceProviderRepository.GetAsync(id));

    // Only the filters that are set apply.
    public async Task<Result<IQueryable<InsuranceProviderEntity>>> CreateFilteredQuery(InsuranceProviderCreateFilteredQueryArgs args)
    {
        var query = await InsuranceProviderRepository.GetQueryableAsync();
        // Code and Name match as substrings, so Code "12" finds both "I12" and "I120", while Ids
        // must match exactly. An empty Ids list, like null, adds no filter, and a whitespace-only
        // Code or Name is ignored.
        return Result.Ok(query
            .WhereIf(args.Ids is { Count: > 0 }, p => args.Ids!.Contains(p.Id))
            .WhereIf(!string.IsNullOrWhiteSpace(args.Code), p => p.Code.Contains(args.Code!))
            .WhereIf(!string.IsNullOrWhiteSpace(args.Name), p => p.Name.Contains(args.Name!)));
    }

    public Task<IQueryable<InsuranceProviderEntity>> GetQueryableAsync() => InsuranceProviderRepository.GetQueryableAsync();

    // A failure when no provider has the code: GLAB sync then creates one.
    public Task<Result<InsuranceProviderEntity>> GetInsuranceProviderByCodeAsync(string code) =>
        FindAsync(p => p.Code == code, $"Code: {code}");

    /// <summary>
    /// When no provider is linked to the user, this gives a failed result naming the user id, not
    /// an exception.
    /// </summary>
    public Task<Result<InsuranceProviderEntity>> GetInsuranceProviderByUserIdAsync(Guid userId) =>
        FindAsync(p => p.UserId == userId, $"UserId: {userId}");

    /// <summary>
    /// Unlike the FindAsync lookups, a miss is still Ok with a null Value, so callers must check
    /// Value rather than IsFailed.
    /// </summary>
    public async Task<Result<InsuranceProviderEntity?>> FirstOrDefaultAsync(Expression<Func<InsuranceProviderEntity, bool>> predicate) =>
        Result.Ok<InsuranceProviderEntity?>(await (await InsuranceProviderRepository.GetQueryableAsync()).FirstOrDefaultAsync(predicate));

    // A provider without a code gets the next number, which the app service then prefixes with "I".
    public async Task<Result<InsuranceProviderEntity>> CreateAsync(InsuranceProviderEntity insuranceProvider)
    {
        // Whitespace-only counts as no code. The number is the stored count plus one: with 7
        // providers stored, the new one gets "8".
        if (string.IsNullOrWhiteSpace(insuranceProvider.Code))
        {
            insuranceProvider.SetCode((await InsuranceProviderRepository.GetCountAsync() + 1).ToString());
        }

        // Logged after any SetCode so the entry copies the final code, and before InsertAsync so
        // the entry is stored with the provider.
        AddLog(insuranceProvider, "Create", "Insurance provider created");
        return Result.Ok(await InsuranceProviderRepository.InsertAsync(insuranceProvider));
    }

    /// <summary>
    /// Only changes the entity in memory; nothing is saved until the caller persists it, unlike
    /// UpdateInsuranceProviderUserAsync.
    /// </summary>
    public InsuranceProviderEntity SetInsuranceProviderUser(InsuranceProviderEntity insuranceProvider, Guid userId, string userName)
    {
        insuranceProvider.SetUser(userId, userName);
        return insuranceProvider;
    }

    public Task UpdateInsuranceProviderUserAsync(InsuranceProviderEntity insuranceProvider, Guid userId, string userName)
    {
        insuranceProvider.SetUser(userId, userName);
        return InsuranceProviderRepository.UpdateAsync(insuranceProvider);
    }

    /// <summary>
    /// Takes the code as given, with no uniqueness check, no log entry and no update event, unlike
    /// UpdateAsync.
    /// </summary>
    public async Task<Result<InsuranceProviderEntity>> UpdateCodeAsync(InsuranceProviderEntity insuranceProvider, string code)
    {
        insuranceProvider.SetCode(code);
        return Result.Ok(await InsuranceProviderRepository.UpdateAsync(insuranceProvider));
    }

    /// <summary>
    /// Excluding the provider's own id lets it keep its current code; for a provider not yet
    /// stored, an id matching no row checks the code against all.
    /// </summary>
    public Task<bool> CheckIfCodeIsNotUnique(Guid id, string code) => InsuranceProviderRepository.AnyAsync(p => p.Id != id && p.Code == code);

    public async Task<Result<InsuranceProviderEntity>> AddAdditionalInfoAsync(InsuranceProviderEntity insuranceProvider,
        InsuranceProviderAdditionalInfoArgs args)
    {
        // Replaces the whole list. Each entry takes the provider id and code from args rather than
        // from the entity, so args must name this same provider.
        insuranceProvider.SetAdditionalInfo(args.AdditionalInfo
            .Select(a => new InsuranceProviderAdditionalInfoValueObject(args.InsuranceProviderId, args.InsuranceProviderCode,
                a.AdditionalInfoTypeId, a.AdditionalInfoTypeName, a.AdditionalInfoValue, a.ValidationRegex, a.Obligatoriness))
            .ToList());
        return Result.Ok(await InsuranceProviderRepository.UpdateAsync(insuranceProvider));
    }

    public Task RemoveAdditionalInfoAsync(InsuranceProviderEntity insuranceProvider)
    {
        insuranceProvider.SetAdditionalInfo(new List<InsuranceProviderAdditionalInfoValueObject>());
        return InsuranceProviderRepository.UpdateAsync(insuranceProvider);
    }

    // GLAB's update changes only what GLAB keeps of a provider.
    public async Task<Result<InsuranceProviderEntity>> UpdateAsync(InsuranceProviderEntity insuranceProvider, UpdateInsuranceProviderArgs args,
        bool? isGlabUpdate)
    {
        // Only true selects the GLAB path; false and null both run the full Update.
        if (isGlabUpdate == true)
        {
            insuranceProvider.UpdateFromGlab(args);
        }
        else
        {
            insuranceProvider.Update(args);
        }

        // Logged after the change, so the entry copies the updated code and name.
        AddLog(insuranceProvider, "Update", isGlabUpdate == true ? "Insurance provider updated from GLAB" : "Insurance provider updated");
        // Saved before publishing: if UpdateAsync throws, no event goes out.
        await InsuranceProviderRepository.UpdateAsync(insuranceProvider);
        // A null TenantId is sent as Guid.Empty, and a provider with no linked form sends null for
        // both form fields.
        await LocalEventBus.PublishAsync(new InsuranceProviderUpdatedEto
        {
            TenantId = insuranceProvider.TenantId ?? Guid.Empty,
            InsuranceProviderId = insuranceProvider.Id,
            InsuranceProviderCode = insuranceProvider.Code,
            InsuranceProviderName = insuranceProvider.Name,
            LinkedRequirementsFormId = insuranceProvider.LinkedRequirementsForm?.LinkedRequirementsFormId,
            LinkedRequirementsFormName = insuranceProvider.LinkedRequirementsForm?.LinkedRequirementsFormName
        });
        return Result.Ok(insuranceProvider);
    }

    // The local event removes the provider's coverage plans.
    public async Task DeleteAsync(InsuranceProviderEntity insuranceProvider)
    {
        // Deleted before publishing, so a failed delete sends no event; a delete writes no log
        // entry.
        await InsuranceProviderRepository.DeleteAsync(insuranceProvider);
        await LocalEventBus.PublishAsync(new InsuranceProviderDeletedEto
        {
            TenantId = insuranceProvider.TenantId ?? Guid.Empty,
            InsuranceProviderId = insuranceProvider.Id
        });
    }

    /// <summary>
    /// No check of the current status is made before SetIsActiveAsync, here or in
    /// DeactivateInsuranceProvider.
    /// </summary>
    public Task<Result<InsuranceProviderEntity>> ActivateInsuranceProvider(InsuranceProviderEntity insuranceProvider) =>
        SetIsActiveAsync(insuranceProvider, true, "Activate", "Insurance provider activated");

    public Task<Result<InsuranceProviderEntity>> DeactivateInsuranceProvider(InsuranceProviderEntity insuranceProvider) =>
        SetIsActiveAsync(insuranceProvider, false, "Deactivate", "Insurance provider deactivated");

    // The log is stored with its provider, so it is queried in memory.
    public async Task<Result<IQueryable<InsuranceProviderLogValueObject>>> GetLogsListByInsuranceProviderIdAsync(Guid insuranceProviderId)
    {
        // An unknown id throws from the repository here rather than giving a failed result.
        var insuranceProvider = await InsuranceProviderRepository.GetAsync(insuranceProviderId);
        return Result.Ok(insuranceProvider.InsuranceProviderLogs.AsQueryable());
    }

    public async Task<Result> UpdateAdditionalInfoAsync(Guid insuranceProviderId, UpdateAdditionalInfoValueObjectArgs args)
    {
        // An unknown provider is a failed result, as for the other owners, so one stray field does not
        // stop a type change.
        var insuranceProvider = await FindAsync(p => p.Id == insuranceProviderId, $"Id: {insuranceProviderId}");
        if (insuranceProvider.IsFailed)
        {
            // ToResult keeps the not-found errors and drops the value type.
            return insuranceProvider.ToResult();
        }

        insuranceProvider.Value.UpdateAdditionalInfoType(args);
        // Saved with whatever UpdateAdditionalInfoType changed, with no log entry or event.
        await InsuranceProviderRepository.UpdateAsync(insuranceProvider.Value);
        return Result.Ok();
    }

    // Every provider in the region takes its new names.
    public async Task<Result> UpdateInsuranceProviderAddressAsync(UpdateInsuranceProviderAdressArgs args)
    {
        // Loads all providers in the region in one query, then saves each with its own UpdateAsync
        // call; a region with none still returns Ok.
        foreach (var insuranceProvider in await InsuranceProviderRepository.GetListAsync(p => p.Address.RegionId == args.RegionId))
        {
            // All four names are overwritten from args, so args must carry the current city, state
            // and country names as well as the changed one.
            insuranceProvider.SetAddressNames(args.RegionName, args.CityName, args.StateName, args.CountryName);
            await InsuranceProviderRepository.UpdateAsync(insuranceProvider);
        }

        return Result.Ok();
    }

    private async Task<Result<InsuranceProviderEntity>> FindAsync(Expression<Func<InsuranceProviderEntity, bool>> predicate, string key)
    {
        // The first match wins if the predicate fits several providers.
        var insuranceProvider = await (await InsuranceProviderRepository.GetQueryableAsync()).FirstOrDefaultAsync(predicate);
        // The message comes from ErrorCode:Adminpanel:414, given the label "Insurance Provider"
        // and the key, such as "Code: I12".
        return insuranceProvider == null
            ? Result.Fail<InsuranceProviderEntity>(Localizer["ErrorCode:Adminpanel:414", "Insurance Provider", key])
            : Result.Ok(insuranceProvider);
    }

    /// <summary>
    /// Shared by activate and deactivate: sets the flag, logs with the given action word, then
    /// saves; it publishes no event.
    /// </summary>
    private async Task<Result<InsuranceProviderEntity>> SetIsActiveAsync(InsuranceProviderEntity insuranceProvider, bool isActive, string action,
        string description)
    {
        insuranceProvider.SetIsActive(isActive);
        AddLog(insuranceProvider, action, description);
        return Result.Ok(await InsuranceProviderRepository.UpdateAsync(insuranceProvider));
    }

    /// <summary>
    /// Each entry is an ActionLog stamped with DateTime.UtcNow and the current user's Id and
    /// UserName, which are null with no signed-in user. The provider's Id, Code and Name are copied
    /// at this moment, so a later rename leaves past entries as they were.
    /// </summary>
    private void AddLog(InsuranceProviderEntity insuranceProvider, string action, string description) =>
        insuranceProvider.AddLog(new InsuranceProviderLogValueObject(insuranceProvider.Id, insuranceProvider.Code, insuranceProvider.Name,
            action, LogTypeEnum.ActionLog, CurrentUser.Id, CurrentUser.UserName, description, DateTime.UtcNow));
}
