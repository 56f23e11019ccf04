/*
 * Domain service over the additional info field repository. It reads fields by id, by owning
 * record or by type, inserts and deletes them one at a time, and updates a field when its type
 * changes. UpdateAsync is the only method that reaches beyond the repository: it rebuilds the
 * field's type value object, saves the field, then publishes a local event. No method here returns
 * a failed Result, so repository errors reach the caller as exceptions.
 */
using FluentResults;
using gardenor.lims.adminpanel.Args.AdditionalInfo;
using gardenor.lims.adminpanel.Enums;
using gardenor.lims.adminpanel.LocalEventArgs.AdditionalInfo;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.EventBus.Local;

namespace gardenor.lims.adminpanel.AdditionalInfo;

public class AdditionalInfoManager : IAdditionalInfoManager, ITransientDependency
{
    private readonly IRepository<AdditionalInfoEntity, Guid> AdditionalInfoRepository;
    private readonly ILocalEventBus LocalEventBus;

    public AdditionalInfoManager(IRepository<AdditionalInfoEntity, Guid> additionalInfoRepository, ILocalEventBus localEventBus)
    {
        AdditionalInfoRepository = additionalInfoRepository;
        LocalEventBus = localEventBus;
    }

    // An unknown id throws EntityNotFoundException from the repository.
    public async Task<Result<AdditionalInfoEntity>> GetAsync(Guid id) => Result.Ok(await AdditionalInfoRepository.GetAsync(id));

    // The fields of one record.
    public async Task<Result<IQueryable<AdditionalInfoEntity>>> CreateFilteredQueryAsync(Guid entityTypeId)
    {
        var query = await AdditionalInfoRepository.GetQueryableAsync();
        return Result.Ok(query.Where(a => a.EntityTypeId == entityTypeId));
    }

    /// <summary>
    /// Unfiltered and not wrapped in a Result, so callers get every field of every kind of record
    /// and must filter it themselves.
    /// </summary>
    public Task<IQueryable<AdditionalInfoEntity>> GetQueryableAsync() => AdditionalInfoRepository.GetQueryableAsync();

    /// <summary>
    /// Matches on the type id inside the value object, so the result holds every field of that type
    /// across all kinds of record.
    /// </summary>
    public async Task<Result<IEnumerable<AdditionalInfoEntity>>> GetListByAdditionalInfoTypeIdAsync(Guid additionalInfoTypeId) =>
        Result.Ok<IEnumerable<AdditionalInfoEntity>>(
            await AdditionalInfoRepository.GetListAsync(a => a.AdditionalInfoType.AdditionalInfoTypeId == additionalInfoTypeId));

    public async Task<Result<AdditionalInfoEntity>> CreateAsync(AdditionalInfoEntity additionalInfo) =>
        Result.Ok(await AdditionalInfoRepository.InsertAsync(additionalInfo));

    /// <summary>
    /// Inserts in list order with one repository call per item and returns the same list instance.
    /// An empty list makes no calls and returns an empty Ok.
    /// </summary>
    public async Task<Result<List<AdditionalInfoEntity>>> CreateManyAsync(List<AdditionalInfoEntity> additionalInfos)
    {
        foreach (var additionalInfo in additionalInfos)
        {
            await AdditionalInfoRepository.InsertAsync(additionalInfo);
        }

        return Result.Ok(additionalInfos);
    }

    // The field takes the type's new name and pattern and its obligatoriness for the field's kind of
    // record; the local event carries them on to the copy that the owning record keeps.
    public async Task<Result<AdditionalInfoEntity>> UpdateAsync(AdditionalInfoEntity additionalInfo, UpdateAdditionalInfoArgs args)
    {
        // The with expression copies the record and keeps its AdditionalInfoTypeId; the entity
        // then swaps in the whole new value object. Example: a field with EntityType "P" takes
        // args.PatientObligatoriness.
        additionalInfo.SetAdditionalInfoType(additionalInfo.AdditionalInfoType with
        {
            AdditionalInfoTypeName = args.AdditionalInfoTypeName,
            ValidationRegex = args.ValidationRegex,
            Obligatoriness = ObligatorinessFor(additionalInfo.EntityType, args)
        });
        await AdditionalInfoRepository.UpdateAsync(additionalInfo);
        // Built from the entity after the change, so the event carries the new name, pattern and
        // obligatoriness.
        await LocalEventBus.PublishAsync(new AdditionalInfoUpdatedLocalEto
        {
            TenantId = additionalInfo.TenantId ?? Guid.Empty,
            EntityId = additionalInfo.EntityTypeId,
            EntityType = additionalInfo.EntityType,
            AdditionalInfoTypeId = additionalInfo.AdditionalInfoType.AdditionalInfoTypeId,
            Name = additionalInfo.AdditionalInfoType.AdditionalInfoTypeName,
            ValidationRegex = additionalInfo.AdditionalInfoType.ValidationRegex,
            Obligatoriness = additionalInfo.AdditionalInfoType.Obligatoriness
        });
        return Result.Ok(additionalInfo);
    }

    /// <summary>
    /// Deletes in list order, one call each, and publishes no event; an empty list returns Ok
    /// without any call.
    /// </summary>
    public async Task<Result> DeleteManyAsync(List<AdditionalInfoEntity> additionalInfos)
    {
        foreach (var additionalInfo in additionalInfos)
        {
            await AdditionalInfoRepository.DeleteAsync(additionalInfo);
        }

        return Result.Ok();
    }

    /// <summary>
    /// Case-sensitive match on the kind code. An unknown code such as "X", or a lower-case "p",
    /// falls through to Optional.
    /// </summary>
    private static ObligatorinessEnum ObligatorinessFor(string entityType, UpdateAdditionalInfoArgs args) => entityType switch
    {
        "U" => args.UserObligatoriness,
        "P" => args.PatientObligatoriness,
        "D" => args.DoctorObligatoriness,
        "H" => args.PhlebotomistObligatoriness,
        "B" => args.BranchObligatoriness,
        "R" => args.RegistrationObligatoriness,
        "I" => args.InsuranceProviderObligatoriness,
        _ => ObligatorinessEnum.Optional
    };
}
