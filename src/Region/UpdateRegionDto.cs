/*
 * Update request body carrying only the new region name.
 */
namespace gardenor.lims.adminpanel.Region;

public class UpdateRegionDto
{
    public string RegionName { get; set; }
}
