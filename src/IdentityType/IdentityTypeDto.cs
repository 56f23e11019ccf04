/*
 * Read model of an identity type: its id and name, both set by the constructor.
 */
namespace gardenor.lims.adminpanel.IdentityType;

public class IdentityTypeDto : EntityDto<Guid>
{
    public string Name { get; set; }

    public IdentityTypeDto(Guid id, string name)
    {
        Id = id;
        Name = name;
    }
}
