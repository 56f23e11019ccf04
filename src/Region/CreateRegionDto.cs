/*
 * Input for a new region: its name, with the ids and names of the city, state and country it
 * belongs to.
 */
namespace gardenor.lims.adminpanel.Region;

public class CreateRegionDto
{
    public string RegionName { get; set; }

    public Guid CityId { get; set; }

    public string CityName { get; set; }

    public Guid StateId { get; set; }

    public string StateName { get; set; }

    public Guid CountryId { get; set; }

    public string CountryName { get; set; }
}
