/*
 * Input for renaming a country; only its name can change.
 */
namespace gardenor.lims.adminpanel.Country;

public class UpdateCountryDto
{
    public string CountryName { get; set; }
}
