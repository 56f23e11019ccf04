/*
 * Domain service over the additional info type repository: get by id, build a filtered query,
 * insert and update. Queries are returned without being run, so callers can add paging or sorting
 * first. UpdateAsync changes the entity through its Update method and then saves it. It does not
 * touch the additional info fields that copy the type; AdditionalInfoManager.UpdateAsync has to be
 * called for each of those.
 */
using FluentResults;
using gardenor.lims.adminpanel.Args.AdditionalInfoType;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories;

namespace gardenor.lims.adminpanel.AdditionalInfoType;

public class AdditionalInfoTypeManager : IAdditionalInfoTypeManager, ITransientDependency
{
    private readonly IRepository<AdditionalInfoTypeEntity, Guid> AdditionalInfoTypeRepository;

    public AdditionalInfoTypeManager(IRepository<AdditionalInfoTypeEntity, Guid> additionalInfoTypeRepository)
    {
        AdditionalInfoTypeRepository = additionalInfoTypeRepository;
    }

    // An unknown id throws EntityNotFoundException from the repository.
    public async Task<Result<AdditionalInfoTypeEntity>> GetAsync(Guid id) =>
        Result.Ok(await AdditionalInfoTypeRepository.GetAsync(id));

    // Only the filters that are set apply.
    public async Task<Result<IQueryable<AdditionalInfoTypeEntity>>> CreateFilteredQuery(AdditionalInfoTypeCreateFilteredQueryArgs args)
    {
        var query = await AdditionalInfoTypeRepository.GetQueryableAsync();
        // Each WhereIf adds its condition only when its filter is set, and all set filters must
        // hold together. Name and pattern match as substrings, obligatoriness values by equality.
        // Example: Name "age" with PatientObligatoriness set keeps the types whose name contains
        // "age" and whose patient value equals it; every other filter is skipped.
        return Result.Ok(query
            .WhereIf(!string.IsNullOrWhiteSpace(args.Name), t => t.Name.Contains(args.Name!))
            .WhereIf(!string.IsNullOrWhiteSpace(args.ValidationRegex), t => t.ValidationRegex!.Contains(args.ValidationRegex!))
            .WhereIf(args.UserObligatoriness.HasValue, t => t.UserObligatoriness == args.UserObligatoriness)
            .WhereIf(args.PatientObligatoriness.HasValue, t => t.PatientObligatoriness == args.PatientObligatoriness)
            .WhereIf(args.DoctorObligatoriness.HasValue, t => t.DoctorObligatoriness == args.DoctorObligatoriness)
            .WhereIf(args.PhlebotomistObligatoriness.HasValue, t => t.PhlebotomistObligatoriness == args.PhlebotomistObligatoriness)
            .WhereIf(args.BranchObligatoriness.HasValue, t => t.BranchObligatoriness == args.BranchObligatoriness)
            .WhereIf(args.RegistrationObligatoriness.HasValue, t => t.RegistrationObligatoriness == args.RegistrationObligatoriness)
            .WhereIf(args.InsuranceProviderObligatoriness.HasValue,
                t => t.InsuranceProviderObligatoriness == args.InsuranceProviderObligatoriness));
    }

    // Every type can be filled in on every kind of record (U, P, D, H, B, R, I): the type's
    // obligatoriness for that kind says how, not whether.
    public Task<IQueryable<AdditionalInfoTypeEntity>> GetQueryableAsync(string entityType) =>
        AdditionalInfoTypeRepository.GetQueryableAsync();

    /// <summary>
    /// Inserts the entity as given, with the id that Create took from its args.
    /// </summary>
    public async Task<Result<AdditionalInfoTypeEntity>> CreateAsync(AdditionalInfoTypeEntity additionalInfoType) =>
        Result.Ok(await AdditionalInfoTypeRepository.InsertAsync(additionalInfoType));

    public async Task<Result<AdditionalInfoTypeEntity>> UpdateAsync(AdditionalInfoTypeEntity additionalInfoType,
        UpdateAdditionalInfoTypeArgs args)
    {
        // Applied to the entity before the repository update, so the save and the returned entity
        // both carry the new values.
        additionalInfoType.Update(args);
        return Result.Ok(await AdditionalInfoTypeRepository.UpdateAsync(additionalInfoType));
    }
}
