/*
 * Referring facility query filters by name, address and active flag, all nullable.
 */
namespace gardenor.lims.adminpanel.Args.ReferringFacility;

public class ReferringFacilityCreateFilteredQueryArgs
{
    public string? Name { get; set; }

    public string? Address { get; set; }

    public bool? IsActive { get; set; }
}
