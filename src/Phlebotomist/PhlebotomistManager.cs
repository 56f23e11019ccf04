/*
 * Domain service for phlebotomists over one repository. It returns Ok results and leaves failures
 * to repository exceptions. It can insert and delete but offers no update.
 */
using FluentResults;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories;

namespace gardenor.lims.adminpanel.Phlebotomist;

public class PhlebotomistManager : IPhlebotomistManager, ITransientDependency
{
    private readonly IRepository<PhlebotomistEntity, Guid> PhlebotomistRepository;

    public PhlebotomistManager(IRepository<PhlebotomistEntity, Guid> phlebotomistRepository)
    {
        PhlebotomistRepository = phlebotomistRepository;
    }

    // An unknown id throws EntityNotFoundException from the repository.
    public async Task<Result<PhlebotomistEntity>> GetAsync(Guid id) => Result.Ok(await PhlebotomistRepository.GetAsync(id));

    public async Task<Result<IQueryable<PhlebotomistEntity>>> CreateFilteredQuery(string? name, Guid? userId)
    {
        var query = await PhlebotomistRepository.GetQueryableAsync();
        // The filters stack, and each applies only when given: a non-blank name matches by
        // substring and a user id matches exactly. When both are given, both must hold.
        return Result.Ok(query
            .WhereIf(!string.IsNullOrWhiteSpace(name), p => p.Name.Contains(name!))
            .WhereIf(userId.HasValue, p => p.UserId == userId));
    }

    public Task<IQueryable<PhlebotomistEntity>> GetQueryableAsync() => PhlebotomistRepository.GetQueryableAsync();

    public async Task<Result<PhlebotomistEntity>> CreateAsync(PhlebotomistEntity phlebotomist) =>
        Result.Ok(await PhlebotomistRepository.InsertAsync(phlebotomist));

    public async Task<Result> CreateManyAsync(List<PhlebotomistEntity> phlebotomists)
    {
        // Inserts one entity per call, in list order. An empty list writes nothing and still
        // returns Ok.
        foreach (var phlebotomist in phlebotomists)
        {
            await PhlebotomistRepository.InsertAsync(phlebotomist);
        }

        return Result.Ok();
    }

    public async Task<Result> DeleteAsync(Guid id)
    {
        await PhlebotomistRepository.DeleteAsync(id);
        return Result.Ok();
    }
}
