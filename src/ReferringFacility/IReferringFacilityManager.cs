/*
 * Domain contract for referring facilities: fetch by id, queries left open or filtered through
 * ReferringFacilityCreateFilteredQueryArgs, create, update from UpdateReferringFacilityArgs, and
 * delete by id.
 */
using FluentResults;
using gardenor.lims.adminpanel.Args.ReferringFacility;

namespace gardenor.lims.adminpanel.ReferringFacility;

public interface IReferringFacilityManager
{
    Task<Result<ReferringFacilityEntity>> GetAsync(Guid id);

    Task<Result<IQueryable<ReferringFacilityEntity>>> CreateFilteredQuery(ReferringFacilityCreateFilteredQueryArgs args);

    Task<IQueryable<ReferringFacilityEntity>> GetQueryableAsync();

    Task<Result<ReferringFacilityEntity>> CreateAsync(ReferringFacilityEntity referringFacility);

    Task<Result<ReferringFacilityEntity>> UpdateAsync(ReferringFacilityEntity referringFacility, UpdateReferringFacilityArgs args);

    Task<Result> DeleteAsync(Guid id);
}
