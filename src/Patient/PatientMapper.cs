/*
 * Extension methods that translate between the patient entity, its value objects, the API DTOs and
 * the argument objects passed to create and update operations. Reads go from the entity to
 * PatientDto or UpdatePatientDto, with nested address, identity type and additional info converted
 * by the smaller mappers here. Writes go from CreatePatientDto or UpdatePatientDto to flat
 * argument objects in which the address parts become separate fields. Optional value objects are
 * null-propagated, so a missing nationality, title, identity type or address yields null fields
 * rather than an exception.
 */
using gardenor.lims.adminpanel.Args.PatientArgs;
using gardenor.lims.adminpanel.Shared;

namespace gardenor.lims.adminpanel.Patient;

public static class PatientMapper
{
    /// <summary>
    /// Builds the read model. The name field joins GivenName and MiddleName with a space only when
    /// MiddleName has visible characters: "Ann" and "Marie" give "Ann Marie", while "Ann" and "  "
    /// give "Ann". LastName is not part of it. AdditionalInfo must be non-null because Select
    /// throws on a null source, unlike the optional objects mapped after it.
    /// </summary>
    public static PatientDto ToPatientDto(this PatientEntity input)
    {
        return new PatientDto(
            input.Id,
            input.UserId,
            input.LisPatientId,
            input.UserName,
            input.Password,
            input.Email,
            input.IsActive,
            !string.IsNullOrWhiteSpace(input.MiddleName)
                ? input.GivenName + " " + input.MiddleName
                : input.GivenName,
            input.PhoneNumber,
            input.SignatureImage,
            input.UserPhoto,
            input.LockoutEnabled,
            input.CreationTime,
            input.LastLoginDate,
            input.Code,
            input.DateOfBirth,
            input.Gender,
            input.AdditionalInfo.Select(x => ToPatientAdditionalInfoDto(x)).ToList(),
            input.Address?.ToPatientAddressDto(),
            input.AddressLine,
            input.Weight,
            input.Height,
            input.IdentityType?.ToPatientIdentityTypeDto(),
            input.Nationality?.NationalityId,
            input.Nationality?.NationalityName,
            input.Title?.TitleId,
            input.Title?.TitleName);
    }

    public static PatientIdentityTypeDto ToPatientIdentityTypeDto(this PatientIdentityTypeValueObject input)
    {
        return new PatientIdentityTypeDto(input.IdentityTypeId, input.IdentityTypeName, input.IdentityTypeValue);
    }

    /// <summary>
    /// Copies the list filter fields one to one into the query arguments; nothing is defaulted or
    /// trimmed here.
    /// </summary>
    public static PatientCreateFilteredQueryArgs ToPatientCreateFilteredQueryArgs(this PatientGetListDto input)
    {
        return new PatientCreateFilteredQueryArgs
        {
            Email = input.Email,
            Ids = input.Ids,
            LisPatientId = input.LisPatientId,
            UserIds = input.UserIds,
            IsActive = input.IsActive,
            Name = input.Name,
            PhoneNumber = input.PhoneNumber,
            UserName = input.UserName,
            Code = input.Code,
        };
    }

    /// <summary>
    /// Produces an editable snapshot of the entity, flattening nationality, identity type and title
    /// into separate id, name and value properties so the result can be passed back through
    /// ToUpdatePatientArgs.
    /// </summary>
    public static UpdatePatientDto ToUpdatePatientDto(this PatientEntity input)
    {
        return new UpdatePatientDto
        {
            Id = input.Id,
            LisPatientId = input.LisPatientId,
            IsActive = input.IsActive,
            GivenName = input.GivenName,
            LastName = input.LastName,
            MiddleName = input.MiddleName,
            PhoneNumber = input.PhoneNumber,
            UserName = input.UserName,
            Password = input.Password,
            SignatureImage = input.SignatureImage,
            LockoutEnabled = input.LockoutEnabled,
            Email = input.Email,
            UserPhoto = input.UserPhoto,
            Address = input.Address?.ToCreateUpdatePatientAddressDto(),
            AddressLine = input.AddressLine,
            BloodGroup = input.BloodGroup,
            Gender = input.Gender,
            DateOfBirth = input.DateOfBirth,
            Height = input.Height,
            Weight = input.Weight,
            Code = input.Code,
            NationalityId = input.Nationality?.NationalityId,
            NationalityName = input.Nationality?.NationalityName,
            IdentityTypeId = input.IdentityType?.IdentityTypeId,
            IdentityTypeName = input.IdentityType?.IdentityTypeName,
            IdentityTypeValue = input.IdentityType?.IdentityTypeValue,
            TitleId = input.Title?.TitleId,
            TitleName = input.Title?.TitleName,
            InsuranceNumber = input.InsuranceNumber,
        };
    }

    public static UpdatePatientArgs ToUpdatePatientArgs(this UpdatePatientDto input, Guid id)
    {
        return new UpdatePatientArgs
        {
            Id = id,
            UserName = input.UserName,
            Email = input.Email ?? (string.IsNullOrWhiteSpace(input.UserName) ? null : input.UserName + "@local.local"),
            LockoutEnabled = input.LockoutEnabled,
            IsActive = input.IsActive,
            SignatureImage = input.SignatureImage,
            Password = input.Password,
            PhoneNumber = input.PhoneNumber??string.Empty,
            UserPhoto = input.UserPhoto,
            GivenName = input.GivenName,
            MiddleName = input.MiddleName,
            LastName = input.LastName,
            IdentityTypeId = input.IdentityTypeId,
            IdentityTypeName = input.IdentityTypeName,
            IdentityTypeValue = input.IdentityTypeValue,
            NationalityName = input.NationalityName,
            NationalityId = input.NationalityId,
            AddressLine = input.AddressLine,
            CityName = input.Address?.CityName,
            StateName = input.Address?.StateName,
            CountryName = input.Address?.CountryName,
            RegionId = input.Address?.RegionId,
            RegionName = input.Address?.RegionName,
            BloodGroup = input.BloodGroup,
            Gender = input.Gender,
            Code = input.Code,
            DateOfBirth = input.DateOfBirth,
            Height = input.Height,
            Weight = input.Weight,
            InsuranceNumber = input.InsuranceNumber,
            TitleId = input.TitleId,
            TitleName = input.TitleName,
        };
    }

    /// <summary>
    /// Copies each additional info entry unchanged, including its validation pattern and
    /// obligatoriness flag; no validation is run here.
    /// </summary>
    public static PatientAdditionalInfoDto ToPatientAdditionalInfoDto(this PatientAdditionalInfoValueObject source)
    {
        return new PatientAdditionalInfoDto(
            source.PatientId,
            source.AdditionalInfoTypeId,
            source.AdditionalInfoTypeName,
            source.AdditionalInfoValue,
            source.ValidationRegex,
            source.Obligatoriness);
    }

    /// <summary>
    /// Write-side address shape used by ToUpdatePatientDto; ToPatientAddressDto below carries the
    /// same five fields for reads.
    /// </summary>
    public static CreateUpdateAddressDto ToCreateUpdatePatientAddressDto(this PatientAddressValueObject input)
    {
        return new CreateUpdateAddressDto()
        {
            RegionId = input.RegionId,
            RegionName = input.RegionName,
            CityName = input.CityName,
            StateName = input.StateName,
            CountryName = input.CountryName,
        };
    }

    public static AddressDto ToPatientAddressDto(this PatientAddressValueObject source)
    {
        return new AddressDto(
            source.RegionId,
            source.RegionName,
            source.CityName,
            source.StateName,
            source.CountryName);
    }

    /// <summary>
    /// Assigns a fresh Guid on every call, so mapping the same DTO twice yields two different
    /// patient ids. UserName, Email, Password and PhoneNumber fall back to empty strings rather
    /// than null, and unlike the update mapping no placeholder email is derived. A missing Height
    /// or Weight becomes the default of its type, such as 0, since GetValueOrDefault is applied.
    /// </summary>
    public static CreatePatientArgs ToCreatePatientArgs(this CreatePatientDto input)
    {
        return new CreatePatientArgs
        {
            Id = Guid.NewGuid(),
            LisPatientId = input.LisPatientId,
            UserName = input.UserName??string.Empty,
            Email = input.Email??string.Empty,
            LockoutEnabled = input.LockoutEnabled,
            IsActive = input.IsActive,
            SignatureImage = input.SignatureImage,
            Password = input.Password??string.Empty,
            PhoneNumber = input.PhoneNumber??string.Empty,
            UserPhoto = input.UserPhoto,
            GivenName = input.GivenName,
            MiddleName = input.MiddleName,
            LastName = input.LastName,
            IdentityTypeId = input.IdentityTypeId,
            IdentityTypeName = input.IdentityTypeName,
            IdentityTypeValue = input.IdentityTypeValue,
            NationalityName = input.NationalityName,
            NationalityId = input.NationalityId,
            AddressLine = input.AddressLine,
            CityName = input.Address?.CityName,
            StateName = input.Address?.StateName,
            CountryName = input.Address?.CountryName,
            RegionId = input.Address?.RegionId,
            RegionName = input.Address?.RegionName,
            BloodGroup = input.BloodGroup,
            Gender = input.Gender,
            Code = input.Code,
            DateOfBirth = input.DateOfBirth,
            Height = input.Height.GetValueOrDefault(),
            Weight = input.Weight.GetValueOrDefault(),
            InsuranceNumber = input.InsuranceNumber,
            TitleId = input.TitleId,
            TitleName = input.TitleName,
        };
    }
}
