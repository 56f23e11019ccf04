/*
 * Extension methods that copy data field by field between organization entities, DTOs and the
 * argument objects the manager takes, with no validation. The entity's address value object is
 * nested as an AddressDto in the read DTO. The create, update and edit-form shapes instead flatten
 * it into separate region, city, state and country fields.
 */
using System;
using gardenor.lims.adminpanel.Args.Organization;
using gardenor.lims.adminpanel.Shared;

namespace gardenor.lims.adminpanel.Organization;

public static class OrganizationMapper
{
    /// <summary>
    /// source.Address is dereferenced inside ToAddressDto, so an entity whose Address is null
    /// throws NullReferenceException here.
    /// </summary>
    public static OrganizationDto ToOrganizationDto(this OrganizationEntity source)
    {
        return new OrganizationDto(
            source.Id,
            source.Name,
            source.Email,
            source.PhoneNumber,
            source.Type,
            source.AccessPortal,
            source.UserId,
            source.LoginUserName,
            source.AddressLine,
            source.Address.ToAddressDto()
        );
    }
    /// <summary>
    /// Copies the region id and the region, city, state and country names; no other location ids
    /// are carried.
    /// </summary>
    public static AddressDto ToAddressDto(this OrganizationAddressValueObject source)
    {
        return new AddressDto(
          source.RegionId,
          source.RegionName,
          source.CityName,
          source.StateName,
          source.CountryName
          );
    }
    /// <summary>
    /// Carries no id, because the manager receives the entity being updated separately. UserId is
    /// whatever the service left on the input, so the service decides it rather than the caller.
    /// </summary>
    public static UpdateOrganizationArgs ToUpdateOrganizationArgs(this CreateUpdateOrganizationDto source)
    {
        return new UpdateOrganizationArgs
        {
            Name = source.Name,
            Email = source.Email,
            PhoneNumber = source.PhoneNumber,
            Type = source.Type,
            AccessPortal = source.AccessPortal,
            UserId = source.UserId,
            LoginUserName = source.LoginUserName,
            AddressLine = source.AddressLine,
            RegionId = source.RegionId,
            RegionName = source.RegionName,
            CityName = source.CityName,
            StateName = source.StateName,
            CountryName = source.CountryName,
        };
    }
    /// <summary>
    /// The id is a parameter so the caller supplies it; CreateAsync passes a new GuidGenerator
    /// value.
    /// </summary>
    public static CreateOrganizationArgs ToCreateOrganizationArgs(this CreateUpdateOrganizationDto source, Guid id)
    {
        return new CreateOrganizationArgs
        {
            Id = id,
            Name = source.Name,
            Email = source.Email,
            PhoneNumber = source.PhoneNumber,
            Type = source.Type,
            AccessPortal = source.AccessPortal,
            UserId = source.UserId,
            LoginUserName = source.LoginUserName,
            AddressLine = source.AddressLine,
            RegionId = source.RegionId,
            RegionName = source.RegionName,
            CityName = source.CityName,
            StateName = source.StateName,
            CountryName = source.CountryName,
        };
    }
    /// <summary>
    /// LoginId from the list request becomes the loginUserName filter, and location filtering uses
    /// country, state, city and region ids, unlike the name fields used when saving.
    /// </summary>
    public static OrganizationCreateFilteredQueryArgs ToOrganizationCreateFilteredQueryArgs(this OrganizationGetListDto source)
    {
        return new OrganizationCreateFilteredQueryArgs
        {
            Ids = source.Ids,
            Name = source.Name,
            Email = source.Email,
            PhoneNumber = source.PhoneNumber,
            Type = source.Type,
            AccessPortal = source.AccessPortal,
            loginUserName = source.LoginId,
            AddressLine = source.AddressLine,
            CountryId = source.CountryId,
            StateId = source.StateId,
            CityId = source.CityId,
            RegionId = source.RegionId,
        };
    }
    /// <summary>
    /// Password is not set, so the edit form this feeds starts without one; the address fields are
    /// read from the entity's Address value object.
    /// </summary>
    public static CreateUpdateOrganizationDto ToCreateUpdateOrganizationDto(this OrganizationEntity source)
    {
        return new CreateUpdateOrganizationDto
        {
            Name = source.Name,
            Email = source.Email,
            PhoneNumber = source.PhoneNumber,
            Type = source.Type,
            AccessPortal = source.AccessPortal,
            UserId = source.UserId,
            LoginUserName = source.LoginUserName,
            AddressLine = source.AddressLine,
            RegionId = source.Address.RegionId,
            RegionName = source.Address.RegionName,
            CityName = source.Address.CityName,
            StateName = source.Address.StateName,
            CountryName = source.Address.CountryName,
        };
    }
}
