/*
 * Declares the organization domain operations that OrganizationManager implements. Most return
 * FluentResults values; GetQueryableAsync returns a bare queryable and DeleteAsync returns
 * nothing. UpdateOrganizationAddressAsync rewrites the copied place names of all organizations in
 * one region.
 */
using FluentResults;
using gardenor.lims.adminpanel.Args.Organization;

namespace gardenor.lims.adminpanel.Organization;

public interface IOrganizationManager
{
    Task<Result<OrganizationEntity>> GetAsync(Guid id);

    Task<Result<IQueryable<OrganizationEntity>>> CreateFilteredQuery(OrganizationCreateFilteredQueryArgs args);

    Task<IQueryable<OrganizationEntity>> GetQueryableAsync();

    Task<Result<OrganizationEntity>> CreateAsync(OrganizationEntity organization);

    Task<Result<OrganizationEntity>> UpdateAsync(OrganizationEntity organization, UpdateOrganizationArgs args);

    Task<Result> UpdateOrganizationAddressAsync(UpdateOrganizationAddressArgs args);

    Task DeleteAsync(Guid id);
}
