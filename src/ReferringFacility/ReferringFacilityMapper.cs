/*
 * Extension methods that copy fields between facility types. Entities become DTOs with id, name,
 * address and active flag, and list requests become filter args for the manager's query, carrying
 * only name, address and active flag, not sorting or paging.
 */
using gardenor.lims.adminpanel.Args.ReferringFacility;

namespace gardenor.lims.adminpanel.ReferringFacility
{
    public static class ReferringFacilityMapper
    {
        public static ReferringFacilityDto ToReferringFacilityDto(this ReferringFacilityEntity source)
        {
            return new ReferringFacilityDto(source.Id, source.Name, source.Address, source.IsActive);
        }

        public static ReferringFacilityCreateFilteredQueryArgs ToReferringFacilityCreateFilteredQueryArgs(this GetListReferringFacilityDto source)
        {
            return new ReferringFacilityCreateFilteredQueryArgs
            {
                Name = source.Name,
                Address = source.Address,
                IsActive = source.IsActive
            };
        }
    }
}
