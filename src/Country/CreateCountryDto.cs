/*
 * Input for a new country: just its name.
 */
namespace gardenor.lims.adminpanel.Country;

public class CreateCountryDto
{
    public string CountryName { get; set; }
}
