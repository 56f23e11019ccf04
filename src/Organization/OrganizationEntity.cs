/*
 * Models an organization as a multi-tenant aggregate whose state changes only through its methods.
 * Create builds it from CreateOrganizationArgs, Update applies partial changes, SetAddressNames
 * refreshes the copied place names, and RemoveUserId detaches the portal user. The address is an
 * immutable record, so every change replaces the whole value.
 */
using gardenor.lims.adminpanel.Args.Organization;
using gardenor.lims.adminpanel.Enums;
using Volo.Abp.Auditing;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace gardenor.lims.adminpanel.Organization;

/// <summary>
/// An organization; with AccessPortal it has a portal login, the identity user UserId with
/// LoginUserName.
/// </summary>
public class OrganizationEntity : AggregateRoot<Guid>, IMultiTenant, IHasEntityVersion
{
    public Guid? TenantId { get; private set; }

    public int EntityVersion { get; private set; }

    public string Name { get; private set; }

    public string Email { get; private set; }

    public string PhoneNumber { get; private set; }

    public OrganizationTypeEnum Type { get; private set; }

    public bool AccessPortal { get; private set; }

    public Guid? UserId { get; private set; }

    public string? LoginUserName { get; private set; }

    public string AddressLine { get; private set; }

    public OrganizationAddressValueObject Address { get; private set; }

    private OrganizationEntity()
    {
    }

    private OrganizationEntity(CreateOrganizationArgs args) : base(args.Id)
    {
        Name = args.Name;
        Email = args.Email;
        PhoneNumber = args.PhoneNumber;
        Type = args.Type;
        AccessPortal = args.AccessPortal;
        UserId = args.UserId;
        LoginUserName = args.LoginUserName;
        AddressLine = args.AddressLine;
        // The four names are copies stored beside RegionId, and they stay stale until
        // SetAddressNames is called after a rename.
        Address = new OrganizationAddressValueObject(args.RegionId, args.RegionName, args.CityName, args.StateName, args.CountryName);
    }

    public static OrganizationEntity Create(CreateOrganizationArgs args) => new(args);

    public void Update(UpdateOrganizationArgs args)
    {
        // Each null argument keeps the stored value, so Update cannot clear a field. For example,
        // args with only Name set rename the organization and leave everything else as it is.
        Name = args.Name ?? Name;
        Email = args.Email ?? Email;
        PhoneNumber = args.PhoneNumber ?? PhoneNumber;
        Type = args.Type ?? Type;
        AccessPortal = args.AccessPortal ?? AccessPortal;
        UserId = args.UserId ?? UserId;
        LoginUserName = args.LoginUserName ?? LoginUserName;
        AddressLine = args.AddressLine ?? AddressLine;
        // Each address part falls back on its own, so passing only RegionId stores the new id next
        // to the old region, city, state and country names.
        Address = new OrganizationAddressValueObject(
            args.RegionId ?? Address.RegionId,
            args.RegionName ?? Address.RegionName,
            args.CityName ?? Address.CityName,
            args.StateName ?? Address.StateName,
            args.CountryName ?? Address.CountryName);
    }

    public void SetAddressNames(string regionName, string cityName, string stateName, string countryName) =>
        Address = Address with { RegionName = regionName, CityName = cityName, StateName = stateName, CountryName = countryName };

    /// <summary>
    /// Only the user link is cleared; AccessPortal and LoginUserName keep their values.
    /// </summary>
    public void RemoveUserId() => UserId = null;
}
