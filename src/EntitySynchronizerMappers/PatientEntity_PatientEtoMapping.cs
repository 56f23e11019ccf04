/*
 * Converts a patient entity into the flat PatientEto event transfer object, either as a new
 * instance or by overwriting an existing one. It also converts each additional-info value object
 * into its own transfer object. Both patient overloads copy the same field set, so a field added
 * to one must be added to the other to keep their results matching. Nested value objects for
 * address, nationality, identity type and title are flattened into separate scalar properties. The
 * class is registered as a transient ABP dependency, so the ABP object mapper can resolve it as
 * the mapping for this entity and transfer object pair.
 */
using gardenor.lims.adminpanel.Patient;

using System.Linq;

using Volo.Abp.DependencyInjection;
using Volo.Abp.ObjectMapping;

namespace gardenor.lims.adminpanel.EntitySynchronizerMappers;

public class PatientEntity_PatientEtoMapping : IObjectMapper<PatientEntity, PatientEto>,ITransientDependency
{
    /// <summary>
    /// Builds a new transfer object. A null Address, Nationality, IdentityType or Title leaves all
    /// of its flattened fields null instead of throwing; for example, a patient without an address
    /// gives null CityName, CountryName, StateName, RegionId and RegionName.
    /// </summary>
    public PatientEto Map(PatientEntity source)
    {
        return new PatientEto
        {
            Id = source.Id,
            TenantId = source.TenantId,
            IsActive = source.IsActive,
            GivenName = source.GivenName,
            LastName = source.LastName,
            MiddleName = source.MiddleName,
            PhoneNumber = source.PhoneNumber,
            UserName = source.UserName,
            Password = source.Password,
            SignatureImage = source.SignatureImage,
            LockoutEnabled = source.LockoutEnabled,
            Email = source.Email,
            UserId = source.UserId,
            UserPhoto = source.UserPhoto,


            AddressLine = source.AddressLine,
            BloodGroup = source.BloodGroup,
            Gender = source.Gender,
            DateOfBirth = source.DateOfBirth,
            Height = source.Height,
            Weight = source.Weight,
            Code = source.Code,
            CityName = source.Address?.CityName,
            CountryName = source.Address?.CountryName,
            StateName = source.Address?.StateName,
            RegionId = source.Address?.RegionId,
            RegionName = source.Address?.RegionName,
            NationalityId = source.Nationality?.NationalityId,
            NationalityName = source.Nationality?.NationalityName,
            IdentityTypeId = source.IdentityType?.IdentityTypeId,
            IdentityTypeName = source.IdentityType?.IdentityTypeName,
            IdentityTypeValue = source.IdentityType?.IdentityTypeValue,
            TitleId = source.Title?.TitleId,
            TitleName = source.Title?.TitleName,
            InsuranceNumber = source.InsuranceNumber,
            LastLoginDate = source.LastLoginDate,
            AdditionalInfo = source.AdditionalInfo.Select(Map).ToList()??[],
            EntityVersion = source.EntityVersion
        };
    }
    /// <summary>
    /// Overwrites every mapped property of the given destination and returns that same instance.
    /// Any value it held before is replaced, including with null when a nested value object is
    /// missing on the source.
    /// </summary>
    public PatientEto Map(PatientEntity source, PatientEto destination)
    {
        destination.Id = source.Id;
        destination.TenantId = source.TenantId;
        destination.IsActive = source.IsActive;
        destination.GivenName = source.GivenName;
        destination.LastName = source.LastName;
        destination.MiddleName = source.MiddleName;
        destination.PhoneNumber = source.PhoneNumber;
        destination.UserName = source.UserName;
        destination.Password = source.Password;
        destination.SignatureImage = source.SignatureImage;
        destination.LockoutEnabled = source.LockoutEnabled;
        destination.Email = source.Email;
        destination.UserId = source.UserId;
        destination.UserPhoto = source.UserPhoto;


        destination.AddressLine = source.AddressLine;
        destination.BloodGroup = source.BloodGroup;
        destination.Gender = source.Gender;
        destination.DateOfBirth = source.DateOfBirth;
        destination.Height = source.Height;
        destination.Weight = source.Weight;
        destination.Code = source.Code;
        destination.CityName = source.Address?.CityName;
        destination.CountryName = source.Address?.CountryName;
        destination.StateName = source.Address?.StateName;
        destination.RegionId = source.Address?.RegionId;
        destination.RegionName = source.Address?.RegionName;
        destination.NationalityId = source.Nationality?.NationalityId;
        destination.NationalityName = source.Nationality?.NationalityName;
        destination.IdentityTypeId = source.IdentityType?.IdentityTypeId;
        destination.IdentityTypeName = source.IdentityType?.IdentityTypeName;
        destination.IdentityTypeValue = source.IdentityType?.IdentityTypeValue;
        destination.TitleId = source.Title?.TitleId;
        destination.TitleName = source.Title?.TitleName;
        destination.InsuranceNumber = source.InsuranceNumber;
        destination.LastLoginDate = source.LastLoginDate;
        // The method group Map resolves to the additional-info overload below and builds a new
        // list on each call, so the destination's previous list is replaced rather than merged.
        // The source's AdditionalInfo must not be null, since Select is called on it directly.
        destination.AdditionalInfo = source.AdditionalInfo.Select(Map).ToList()??[];
        destination.EntityVersion = source.EntityVersion;
        return destination;
    }

    /// <summary>
    /// Copies one additional-info value object field by field, including its obligatoriness flag
    /// and validation pattern, so consumers of the transfer object receive those rules alongside
    /// each value.
    /// </summary>
    public PatientAdditionalInfoEto Map(PatientAdditionalInfoValueObject source)
    {
        return new PatientAdditionalInfoEto
        {
            PatientId = source.PatientId,
            AdditionalInfoTypeId = source.AdditionalInfoTypeId,
            AdditionalInfoTypeName = source.AdditionalInfoTypeName,
            AdditionalInfoValue = source.AdditionalInfoValue,
            Obligatoriness = source.Obligatoriness,
            ValidationRegex = source.ValidationRegex
        };
    }
}
