/*
 * Implements the organization domain operations over the organization repository. It reads the
 * region repository only to filter by city, state or country, because organizations store just a
 * region id and name copies. Since those names are copies, UpdateOrganizationAddressAsync rewrites
 * them on every organization in a region after a region-side change.
 */
using FluentResults;
using gardenor.lims.adminpanel.Args.Organization;
using gardenor.lims.adminpanel.Region;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories;

namespace gardenor.lims.adminpanel.Organization;

public class OrganizationManager : IOrganizationManager, ITransientDependency
{
    private readonly IRepository<OrganizationEntity, Guid> OrganizationRepository;
    private readonly IRepository<RegionEntity, Guid> RegionRepository;

    public OrganizationManager(IRepository<OrganizationEntity, Guid> organizationRepository, IRepository<RegionEntity, Guid> regionRepository)
    {
        OrganizationRepository = organizationRepository;
        RegionRepository = regionRepository;
    }

    // An unknown id throws EntityNotFoundException from the repository.
    public async Task<Result<OrganizationEntity>> GetAsync(Guid id) => Result.Ok(await OrganizationRepository.GetAsync(id));

    // Only the filters that are set apply; the country, state and city are those of the
    // organization's region.
    public async Task<Result<IQueryable<OrganizationEntity>>> CreateFilteredQuery(OrganizationCreateFilteredQueryArgs args)
    {
        var query = await OrganizationRepository.GetQueryableAsync();
        var regions = await RegionRepository.GetQueryableAsync();
        return Result.Ok(query
            .WhereIf(args.Ids is { Count: > 0 }, o => args.Ids!.Contains(o.Id))
            .WhereIf(!string.IsNullOrWhiteSpace(args.Name), o => o.Name.Contains(args.Name!))
            .WhereIf(!string.IsNullOrWhiteSpace(args.Email), o => o.Email.Contains(args.Email!))
            .WhereIf(!string.IsNullOrWhiteSpace(args.PhoneNumber), o => o.PhoneNumber.Contains(args.PhoneNumber!))
            .WhereIf(args.Type.HasValue, o => o.Type == args.Type)
            .WhereIf(args.AccessPortal.HasValue, o => o.AccessPortal == args.AccessPortal)
            .WhereIf(!string.IsNullOrWhiteSpace(args.loginUserName), o => o.LoginUserName!.Contains(args.loginUserName!))
            .WhereIf(!string.IsNullOrWhiteSpace(args.AddressLine), o => o.AddressLine.Contains(args.AddressLine!))
            .WhereIf(args.RegionId.HasValue, o => o.Address.RegionId == args.RegionId)
            .WhereIf(args.CityId.HasValue, o => regions.Any(r => r.Id == o.Address.RegionId && r.City.CityId == args.CityId))
            .WhereIf(args.StateId.HasValue, o => regions.Any(r => r.Id == o.Address.RegionId && r.State.StateId == args.StateId))
            .WhereIf(args.CountryId.HasValue, o => regions.Any(r => r.Id == o.Address.RegionId && r.Country.CountryId == args.CountryId)));
    }

    public Task<IQueryable<OrganizationEntity>> GetQueryableAsync() => OrganizationRepository.GetQueryableAsync();

    public async Task<Result<OrganizationEntity>> CreateAsync(OrganizationEntity organization) =>
        Result.Ok(await OrganizationRepository.InsertAsync(organization));

    public async Task<Result<OrganizationEntity>> UpdateAsync(OrganizationEntity organization, UpdateOrganizationArgs args)
    {
        // The entity applies the partial update before the repository saves it, and no lookup
        // happens here, so callers pass an entity they already loaded.
        organization.Update(args);
        return Result.Ok(await OrganizationRepository.UpdateAsync(organization));
    }

    // Every organization in the region takes its new names.
    public async Task<Result> UpdateOrganizationAddressAsync(UpdateOrganizationAddressArgs args)
    {
        // All matching organizations are loaded in one list and saved one by one. A region with no
        // organizations still returns Ok.
        foreach (var organization in await OrganizationRepository.GetListAsync(o => o.Address.RegionId == args.RegionId))
        {
            organization.SetAddressNames(args.RegionName, args.CityName, args.StateName, args.CountryName);
            await OrganizationRepository.UpdateAsync(organization);
        }

        return Result.Ok();
    }

    /// <summary>
    /// Deletes by id without a lookup or event, so an unknown id is left to the repository's own
    /// behaviour.
    /// </summary>
    public Task DeleteAsync(Guid id) => OrganizationRepository.DeleteAsync(id);
}
