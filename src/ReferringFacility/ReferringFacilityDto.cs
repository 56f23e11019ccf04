namespace gardenor.lims.adminpanel.ReferringFacility;

// Also the create input, so it has a parameterless constructor for the request body.
public class ReferringFacilityDto : EntityDto<Guid>
{
    public string Name { get; set; }

    public string Address { get; set; }

    public bool IsActive { get; set; }

    public ReferringFacilityDto()
    {
    }

    public ReferringFacilityDto(Guid id, string name, string address, bool isActive)
    {
        Id = id;
        Name = name;
        Address = address;
        IsActive = isActive;
    }
}
