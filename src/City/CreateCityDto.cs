/*
 * Input for a new city, carrying the ids and names of its state and country to copy onto it.
 */
namespace gardenor.lims.adminpanel.City;

public class CreateCityDto
{
    public string CityName { get; set; }

    public Guid StateId { get; set; }

    public string StateName { get; set; }

    public Guid CountryId { get; set; }

    public string CountryName { get; set; }
}
