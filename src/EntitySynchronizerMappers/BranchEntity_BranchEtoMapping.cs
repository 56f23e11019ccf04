/*
 * Copies a branch entity and its HIS location children into a branch transfer object, either by
 * building a new one or by overwriting an existing one. Both branch overloads pass each child
 * through the third Map overload, so both results hold the same child data. A field added to one
 * branch overload must also be added to the other.
 */
using gardenor.lims.adminpanel.Branch;
using System.Linq;
using Volo.Abp.DependencyInjection;
using Volo.Abp.ObjectMapping;

namespace gardenor.lims.adminpanel.EntitySynchronizerMappers;

public class BranchEntity_BranchEtoMapping : IObjectMapper<BranchEntity, BranchEto>, ITransientDependency
{
    public BranchEto Map(BranchEntity source)
    {
        return new BranchEto
        {
            Id = source.Id,
            TenantId = source.TenantId,
            Name = source.Name,
            BranchCode = source.BranchCode,
            ActiveStatus = source.ActiveStatus,
            BranchHISLocations = source.HISLocations?.Select(Map).ToList() ?? []
            , EntityVersion = source.EntityVersion
        };
    }

    /// <summary>
    /// Replaces the destination's location list with a newly built one rather than merging into it.
    /// A null HISLocations gives an empty list, never null.
    /// </summary>
    public BranchEto Map(BranchEntity source, BranchEto destination)
    {
        destination.Id = source.Id;
        destination.TenantId = source.TenantId;
        destination.Name = source.Name;
        destination.BranchCode = source.BranchCode;
        destination.ActiveStatus = source.ActiveStatus;
        destination.BranchHISLocations = source.HISLocations?.Select(Map).ToList() ?? [];
        destination.EntityVersion = source.EntityVersion;
        return destination;
    }

    public BranchHISLocationEto Map(BranchHISLocationsEntity source)
    {
        return new BranchHISLocationEto
        {
            BranchHISLocationId = source.Id,
            BranchId = source.BranchId,
            HISLocationName = source.HISLocationName,
            Priority = source.Priority,
            EntityVersion = source.EntityVersion
        };
    }
}
