/*
 * Domain service for referring facilities over one repository. It reads, builds filtered queries,
 * inserts, updates from args and deletes, always returning Ok and leaving failures to repository
 * exceptions. Filtered queries come back unexecuted so the caller can page and sort them.
 */
using FluentResults;
using gardenor.lims.adminpanel.Args.ReferringFacility;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories;

namespace gardenor.lims.adminpanel.ReferringFacility;

public class ReferringFacilityManager : IReferringFacilityManager, ITransientDependency
{
    private readonly IRepository<ReferringFacilityEntity, Guid> ReferringFacilityRepository;

    public ReferringFacilityManager(IRepository<ReferringFacilityEntity, Guid> referringFacilityRepository)
    {
        ReferringFacilityRepository = referringFacilityRepository;
    }

    // An unknown id throws EntityNotFoundException from the repository.
    public async Task<Result<ReferringFacilityEntity>> GetAsync(Guid id) =>
        Result.Ok(await ReferringFacilityRepository.GetAsync(id));

    // Only the filters that are set apply.
    public async Task<Result<IQueryable<ReferringFacilityEntity>>> CreateFilteredQuery(ReferringFacilityCreateFilteredQueryArgs args)
    {
        var query = await ReferringFacilityRepository.GetQueryableAsync();
        // The filters combine with "and". For example, Name "lab", a blank Address and IsActive
        // false yield inactive facilities whose name contains "lab", with any address.
        return Result.Ok(query
            .WhereIf(!string.IsNullOrWhiteSpace(args.Name), r => r.Name.Contains(args.Name!))
            .WhereIf(!string.IsNullOrWhiteSpace(args.Address), r => r.Address.Contains(args.Address!))
            .WhereIf(args.IsActive.HasValue, r => r.IsActive == args.IsActive));
    }

    public Task<IQueryable<ReferringFacilityEntity>> GetQueryableAsync() => ReferringFacilityRepository.GetQueryableAsync();

    public async Task<Result<ReferringFacilityEntity>> CreateAsync(ReferringFacilityEntity referringFacility) =>
        Result.Ok(await ReferringFacilityRepository.InsertAsync(referringFacility));

    public async Task<Result<ReferringFacilityEntity>> UpdateAsync(ReferringFacilityEntity referringFacility, UpdateReferringFacilityArgs args)
    {
        // All three values are taken from args, so args must hold the full new state and not just
        // the changed field.
        referringFacility.Update(args.Name, args.Address, args.IsActive);
        return Result.Ok(await ReferringFacilityRepository.UpdateAsync(referringFacility));
    }

    public async Task<Result> DeleteAsync(Guid id)
    {
        // Ok is returned once the repository call completes without throwing.
        await ReferringFacilityRepository.DeleteAsync(id);
        return Result.Ok();
    }
}
