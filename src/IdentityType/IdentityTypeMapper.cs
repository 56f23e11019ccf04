/*
 * Maps identity type entities to the DTOs returned by the app service: the full DTO carries Id and
 * Name, the create-update DTO only Name.
 */
namespace gardenor.lims.adminpanel.IdentityType;

public static class IdentityTypeMapper
{

    public static IdentityTypeDto ToIdentityTypeDto(this IdentityTypeEntity source)
    {
        return new IdentityTypeDto(source.Id,source.Name);
    }

    public static CreateUpdateIdentityTypeDto ToCreateUpdateIdentityTypeDto(this IdentityTypeEntity source)
    {
        return new CreateUpdateIdentityTypeDto()
        {
            Name = source.Name
        };
    }
}
