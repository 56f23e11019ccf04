/*
 * Input for renaming a city; only its name can change.
 */
namespace gardenor.lims.adminpanel.City;

public class UpdateCityDto
{
    public string CityName { get; set; }
}
