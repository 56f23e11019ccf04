/*
 * Output shape of a state: its id and name, plus the id and copied name of its country, set by the
 * constructor.
 */
namespace gardenor.lims.adminpanel.State;

public class StateDto : EntityDto<Guid>
{
    public string StateName { get; set; }

    public Guid CountryId { get; set; }

    public string CountryName { get; set; }

    public StateDto(Guid id, string stateName, Guid countryId, string countryName)
    {
        Id = id;
        StateName = stateName;
        CountryId = countryId;
        CountryName = countryName;
    }
}
