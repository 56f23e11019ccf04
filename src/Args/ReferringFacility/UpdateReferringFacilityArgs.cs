namespace gardenor.lims.adminpanel.Args.ReferringFacility;

// The app service takes it as its update input, so it is also the request body.
public class UpdateReferringFacilityArgs
{
    public string Name { get; set; }

    public string Address { get; set; }

    public bool IsActive { get; set; }
}
