/*
 * Organization query filters, all nullable. Unlike the address inputs, location is filtered by
 * ids, not names.
 */
using gardenor.lims.adminpanel.Enums;

namespace gardenor.lims.adminpanel.Args.Organization;

public class OrganizationCreateFilteredQueryArgs
{
    public List<Guid>? Ids { get; set; }

    public string? Name { get; set; }

    public string? Email { get; set; }

    public string? PhoneNumber { get; set; }

    public OrganizationTypeEnum? Type { get; set; }

    public bool? AccessPortal { get; set; }

    public string? loginUserName { get; set; }

    public string? AddressLine { get; set; }

    /// <summary>
    /// Four separate ids, each nullable, so any subset of the location levels can be given.
    /// </summary>
    public Guid? CountryId { get; set; }

    public Guid? StateId { get; set; }

    public Guid? CityId { get; set; }

    public Guid? RegionId { get; set; }
}
