namespace gardenor.lims.adminpanel.Args.DoctorArgs;

/// <summary>
/// The new names of a region and of its city, state and country.
/// </summary>
public class UpdateDoctorAddressArgs
{
    public Guid RegionId { get; set; }

    public string RegionName { get; set; }

    public string CityName { get; set; }

    public string StateName { get; set; }

    public string CountryName { get; set; }
}
