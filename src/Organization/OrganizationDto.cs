/*
 * Carries an organization out to callers, with its address as an AddressDto rather than the
 * entity's value object. The constructor sets all ten properties. Unlike
 * CreateUpdateOrganizationDto, it has no Password, so a portal password set at creation is not
 * returned. It also drops the region, city, state and country names as flat fields and exposes
 * them only through Address.
 */
using gardenor.lims.adminpanel.Enums;
using gardenor.lims.adminpanel.Shared;

namespace gardenor.lims.adminpanel.Organization;

public class OrganizationDto : EntityDto<Guid>
{
    public string Name { get; set; }

    public string Email { get; set; }

    public string PhoneNumber { get; set; }

    public OrganizationTypeEnum Type { get; set; }

    public bool AccessPortal { get; set; }

    public Guid? UserId { get; set; }

    public string? LoginUserName { get; set; }

    public string AddressLine { get; set; }

    public AddressDto Address { get; set; }

    public OrganizationDto(Guid id, string name, string email, string phoneNumber, OrganizationTypeEnum type, bool accessPortal,
        Guid? userId, string? loginUserName, string addressLine, AddressDto address)
    {
        Id = id;
        Name = name;
        Email = email;
        PhoneNumber = phoneNumber;
        Type = type;
        AccessPortal = accessPortal;
        UserId = userId;
        LoginUserName = loginUserName;
        AddressLine = addressLine;
        Address = address;
    }
}
