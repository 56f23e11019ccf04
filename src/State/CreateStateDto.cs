/*
 * Create request for a state: its name plus the id and a copy of the name of its country.
 */
namespace gardenor.lims.adminpanel.State;

public class CreateStateDto
{
    public string StateName { get; set; }

    public Guid CountryId { get; set; }

    public string CountryName { get; set; }
}
