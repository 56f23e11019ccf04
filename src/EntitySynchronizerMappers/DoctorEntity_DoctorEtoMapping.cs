/*
 * Copies a doctor entity into a doctor transfer object. Account and profile fields are copied one
 * to one, the optional address is flattened into region, city, state and country names, and the
 * specialty and additional-info collections become lists of child transfer objects. Both doctor
 * overloads reach the two child overloads below through Select(Map), where the compiler picks the
 * child overload from each collection's element type. The update overload writes the same fields
 * onto a given destination and returns it, so the two overloads must change together.
 */
using gardenor.lims.adminpanel.Doctor;
using System.Linq;
using Volo.Abp.DependencyInjection;
using Volo.Abp.ObjectMapping;

namespace gardenor.lims.adminpanel.EntitySynchronizerMappers;

public class DoctorEntity_DoctorEtoMapping : IObjectMapper<DoctorEntity, DoctorEto>, ITransientDependency
{
    /// <summary>
    /// Specialties and AdditionalInfo must be non-null, because Select is called on them directly.
    /// Each call builds new child objects rather than reusing existing ones.
    /// </summary>
    public DoctorEto Map(DoctorEntity source)
    {
        return new DoctorEto
        {
            Id = source.Id,
            TenantId = source.TenantId,
            UserId = source.UserId,
            UserName = source.UserName,
            Email = source.Email,
            IsActive = source.IsActive,
            LockoutEnabled = source.LockoutEnabled,
            Name = source.Name,
            PhoneNumber = source.PhoneNumber,
            SurName = source.SurName,
            SignatureImage = source.SignatureImage,
            UserPhoto = source.UserPhoto,
            Password = source.Password,
            AddressLine = source.AddressLine,
            FinancialDisclosureType = source.FinancialDisclosureType,
            FinancialDisclosureValue = source.FinancialDisclosureValue,
            MedicalLicenseNumber = source.MedicalLicenseNumber,
            Note = source.Note,
            PatientDiscount = source.PatientDiscount,
            
            RegionId = source.Address?.RegionId,
            RegionName = source.Address?.RegionName,
            CityName = source.Address?.CityName,
            StateName = source.Address?.StateName,
            CountryName = source.Address?.CountryName,


            Specialties = source.Specialties.Select(Map).ToList() ?? [],
            AdditionalInfo = source.AdditionalInfo.Select(Map).ToList() ?? [],
            EntityVersion = source.EntityVersion,

            Code = source.Code,

        };
    }

    /// <summary>
    /// As the creating overload, a doctor without an Address gets no region names.
    /// </summary>
    public DoctorEto Map(DoctorEntity source, DoctorEto destination)
    {
        destination.Id = source.Id;
        destination.TenantId = source.TenantId;
        destination.UserId = source.UserId;
        destination.UserName = source.UserName;
        destination.Email = source.Email;
        destination.IsActive = source.IsActive;
        destination.LockoutEnabled = source.LockoutEnabled;
        destination.Name = source.Name;
        destination.PhoneNumber = source.PhoneNumber;
        destination.SurName = source.SurName;
        destination.SignatureImage = source.SignatureImage;
        destination.UserPhoto = source.UserPhoto;
        destination.Password = source.Password;
        destination.AddressLine = source.AddressLine;
        destination.FinancialDisclosureType = source.FinancialDisclosureType;
        destination.FinancialDisclosureValue = source.FinancialDisclosureValue;
        destination.MedicalLicenseNumber= source.MedicalLicenseNumber;
        destination.Note = source.Note;
        destination.PatientDiscount= source.PatientDiscount;
        
        
        // Without an Address, all five of these fields are set to null, which overwrites any
        // earlier values on the destination.
        destination.RegionId = source.Address?.RegionId;
        destination.RegionName = source.Address?.RegionName;
        destination.CityName = source.Address?.CityName;
        destination.StateName = source.Address?.StateName;
        destination.CountryName = source.Address?.CountryName;

        // The lists are replaced, not merged, so items removed from the entity also disappear from
        // the destination.
        destination.Specialties = source.Specialties.Select(Map).ToList() ?? [];
        destination.AdditionalInfo = source.AdditionalInfo.Select(Map).ToList() ?? [];
        destination.EntityVersion = source.EntityVersion;
        destination.Code = source.Code;
        return destination;
    }

    /// <summary>
    /// Copies the value object's own DoctorId rather than taking the parent's Id.
    /// </summary>
    public DoctorSpecialtyEto Map(DoctorSpecialtyValueObject source)
    {
        return new DoctorSpecialtyEto
        {
            DoctorId = source.DoctorId,
            SpecialtyId = source.SpecialtyId,
            Specialty = source.Specialty
        };
    }

    /// <summary>
    /// Copies the info type's name, obligatoriness and validation pattern alongside the value
    /// itself, so each entry holds both the value and the rules stored with it.
    /// </summary>
    public DoctorAdditionalInfoEto Map(DoctorAdditionalInfoValueObject source)
    {
        return new DoctorAdditionalInfoEto
        {
            DoctorId = source.DoctorId,
            AdditionalInfoTypeId = source.AdditionalInfoTypeId,
            AdditionalInfoTypeName = source.AdditionalInfoTypeName,
            AdditionalInfoValue = source.AdditionalInfoValue,
            Obligatoriness = source.Obligatoriness,
            ValidationRegex = source.ValidationRegex,
        };
    }
}
