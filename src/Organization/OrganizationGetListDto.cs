using gardenor.lims.adminpanel.Enums;

namespace gardenor.lims.adminpanel.Organization;

/// <summary>
/// Filters of the organization list; LoginId is part of the login user name.
/// </summary>
public class OrganizationGetListDto : PagedAndSortedResultRequestDto
{
    public List<Guid>? Ids { get; set; }

    public string? Name { get; set; }

    public string? Email { get; set; }

    public string? PhoneNumber { get; set; }

    public OrganizationTypeEnum? Type { get; set; }

    public bool? AccessPortal { get; set; }

    public string? LoginId { get; set; }

    public string? AddressLine { get; set; }

    public Guid? CountryId { get; set; }

    public Guid? StateId { get; set; }

    public Guid? CityId { get; set; }

    public Guid? RegionId { get; set; }
}
