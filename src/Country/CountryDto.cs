/*
 * A country as returned to callers: its id and name.
 */
namespace gardenor.lims.adminpanel.Country;

public class CountryDto : EntityDto<Guid>
{
    public string CountryName { get; set; }

    public CountryDto(Guid id, string countryName)
    {
        Id = id;
        CountryName = countryName;
    }
}
