/*
 * Organization creation input: contact details, type, portal access with an optional login user,
 * and an address. The region, city, state and country come as names beside a region id.
 */
using gardenor.lims.adminpanel.Enums;

namespace gardenor.lims.adminpanel.Args.Organization;

public class CreateOrganizationArgs
{
    public Guid Id { get; set; }

    public string Name { get; set; }

    public string Email { get; set; }

    public string PhoneNumber { get; set; }

    public OrganizationTypeEnum Type { get; set; }

    public bool AccessPortal { get; set; }

    public Guid? UserId { get; set; }

    public string? LoginUserName { get; set; }

    public string AddressLine { get; set; }

    public Guid RegionId { get; set; }

    public string RegionName { get; set; }

    public string CityName { get; set; }

    public string StateName { get; set; }

    public string CountryName { get; set; }
}
