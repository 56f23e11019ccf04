/*
 * Declares the domain operations on InsuranceProviderEntity. They cover lookups, filtered and raw
 * queries, a predicate search, create, code and login-user linkage, additional info, updates,
 * activation, delete and log listing. Two further operations update additional info types and
 * addresses. Most answers come in a FluentResults Result. FirstOrDefaultAsync may carry a null
 * entity, while the code and user-id lookups declare a non-null one.
 */
using System.Linq.Expressions;
using FluentResults;
using gardenor.lims.adminpanel.Args.AdditionalInfo;
using gardenor.lims.adminpanel.Args.InsuranceProvider;

namespace gardenor.lims.adminpanel.InsuranceProvider;

public interface IInsuranceProviderManager
{
    Task<Result<InsuranceProviderEntity>> GetAsync(Guid id);

    Task<Result<IQueryable<InsuranceProviderEntity>>> CreateFilteredQuery(InsuranceProviderCreateFilteredQueryArgs args);

    Task<IQueryable<InsuranceProviderEntity>> GetQueryableAsync();

    Task<Result<InsuranceProviderEntity>> GetInsuranceProviderByCodeAsync(string code);

    Task<Result<InsuranceProviderEntity>> GetInsuranceProviderByUserIdAsync(Guid userId);

    Task<Result<InsuranceProviderEntity?>> FirstOrDefaultAsync(Expression<Func<InsuranceProviderEntity, bool>> predicate);

    Task<Result<InsuranceProviderEntity>> CreateAsync(InsuranceProviderEntity insuranceProvider);

    /// <summary>
    /// Returns the entity synchronously, while UpdateInsuranceProviderUserAsync takes the same
    /// arguments and returns only a Task. The entity's SetUser stores such an id and name together
    /// as UserId and PortalLoginUserName.
    /// </summary>
    InsuranceProviderEntity SetInsuranceProviderUser(InsuranceProviderEntity insuranceProvider, Guid userId, string userName);

    Task UpdateInsuranceProviderUserAsync(InsuranceProviderEntity insuranceProvider, Guid userId, string userName);

    Task<Result<InsuranceProviderEntity>> UpdateCodeAsync(InsuranceProviderEntity insuranceProvider, string code);

    /// <summary>
    /// Takes the provider's id alongside the code.
    /// </summary>
    Task<bool> CheckIfCodeIsNotUnique(Guid id, string code);

    Task<Result<InsuranceProviderEntity>> AddAdditionalInfoAsync(InsuranceProviderEntity insuranceProvider, InsuranceProviderAdditionalInfoArgs args);

    Task RemoveAdditionalInfoAsync(InsuranceProviderEntity insuranceProvider);

    /// <summary>
    /// isGlabUpdate is a nullable bool with no default here, unlike the application service's
    /// UpdateAsync.
    /// </summary>
    Task<Result<InsuranceProviderEntity>> UpdateAsync(InsuranceProviderEntity insuranceProvider, UpdateInsuranceProviderArgs args, bool? isGlabUpdate);

    Task DeleteAsync(InsuranceProviderEntity insuranceProvider);

    Task<Result<InsuranceProviderEntity>> ActivateInsuranceProvider(InsuranceProviderEntity insuranceProvider);

    Task<Result<InsuranceProviderEntity>> DeactivateInsuranceProvider(InsuranceProviderEntity insuranceProvider);

    Task<Result<IQueryable<InsuranceProviderLogValueObject>>> GetLogsListByInsuranceProviderIdAsync(Guid insuranceProviderId);

    /// <summary>
    /// Takes only the provider id, not a loaded entity, and answers with a Result that has no
    /// value.
    /// </summary>
    Task<Result> UpdateAdditionalInfoAsync(Guid insuranceProviderId, UpdateAdditionalInfoValueObjectArgs args);

    /// <summary>
    /// Takes no provider id or entity; everything comes in the args.
    /// </summary>
    Task<Result> UpdateInsuranceProviderAddressAsync(UpdateInsuranceProviderAdressArgs args);
}
