/*
 * Domain service for identity types built on the generic repository. It handles reads,
 * name-filtered queries and inserts, plus renames and deletes that each publish a local event. In
 * both the rename and the delete, the repository call runs before the publish, so a save that
 * throws raises no event. Every method returns Ok, so failures reach callers only as exceptions.
 */
using FluentResults;
using gardenor.lims.adminpanel.LocalEventArgs.IdentityType;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.EventBus.Local;

namespace gardenor.lims.adminpanel.IdentityType;

public class IdentityTypeManager : ITransientDependency
{
    private readonly IRepository<IdentityTypeEntity, Guid> IdentityTypeRepository;
    private readonly ILocalEventBus LocalEventBus;

    public IdentityTypeManager(IRepository<IdentityTypeEntity, Guid> identityTypeRepository, ILocalEventBus localEventBus)
    {
        IdentityTypeRepository = identityTypeRepository;
        LocalEventBus = localEventBus;
    }

    // An unknown id throws EntityNotFoundException from the repository.
    public async Task<Result<IdentityTypeEntity>> GetAsync(Guid id) => Result.Ok(await IdentityTypeRepository.GetAsync(id));

    public async Task<Result<IQueryable<IdentityTypeEntity>>> CreateFilteredQuery(string? name)
    {
        var query = await IdentityTypeRepository.GetQueryableAsync();
        // A null, empty or blank name leaves the query unfiltered; otherwise Contains keeps names
        // that hold the term, for example "ID" matches "National ID".
        return Result.Ok(query.WhereIf(!string.IsNullOrWhiteSpace(name), i => i.Name.Contains(name!)));
    }

    public Task<IQueryable<IdentityTypeEntity>> GetQueryableAsync() => IdentityTypeRepository.GetQueryableAsync();

    /// <summary>
    /// Returns the entity as InsertAsync hands it back.
    /// </summary>
    public async Task<Result<IdentityTypeEntity>> CreateAsync(IdentityTypeEntity identityType) =>
        Result.Ok(await IdentityTypeRepository.InsertAsync(identityType));

    // The local event carries the new name on to the patients of the identity type.
    public async Task<Result<IdentityTypeEntity>> UpdateAsync(IdentityTypeEntity identityType, string name)
    {
        identityType.SetName(name);
        await IdentityTypeRepository.UpdateAsync(identityType);
        // A type with no tenant is published with Guid.Empty as its TenantId.
        await LocalEventBus.PublishAsync(new IdentityTypeUpdatedLocalEto
        {
            TenantId = identityType.TenantId ?? Guid.Empty,
            IdentityTypeId = identityType.Id,
            IdentityTypeName = identityType.Name
        });
        return Result.Ok(identityType);
    }

    // An unknown id deletes nothing and raises no event.
    public async Task<Result> DeleteAsync(Guid id)
    {
        // FindAsync gives null for an unknown id instead of throwing, unlike the repository's
        // GetAsync used above.
        var identityType = await IdentityTypeRepository.FindAsync(id);
        if (identityType == null)
        {
            return Result.Ok();
        }

        await IdentityTypeRepository.DeleteAsync(identityType);
        // The event carries only the tenant and the id, with Guid.Empty standing for no tenant, as
        // in the rename event.
        await LocalEventBus.PublishAsync(new IdentityTypeDeletedLocalEto
        {
            TenantId = identityType.TenantId ?? Guid.Empty,
            IdentityTypeId = identityType.Id
        });
        return Result.Ok();
    }
}
