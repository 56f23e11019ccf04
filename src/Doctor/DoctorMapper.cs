/*
 * Converts doctor requests, entities and value objects between the shapes the service layer uses,
 * through stateless extension methods that copy fields one to one. Create and update requests
 * become argument objects, and their nested optional address is flattened into separate fields. An
 * entity maps back either to a read DTO or to an update request. The small helpers at the end
 * convert its address, specialties, Glab users and additional info.
 */
using gardenor.lims.adminpanel.Args;
using gardenor.lims.adminpanel.Args.DoctorArgs;
using gardenor.lims.adminpanel.Shared;
using Volo.Abp.ObjectMapping;

namespace gardenor.lims.adminpanel.Doctor
{
    public static class DoctorMapper
    {
        /// <summary>
        /// Assigns a fresh Guid as Id, so repeated calls with the same input give different Ids.
        /// Null UserName, Email and Password become empty strings, while the other optional fields
        /// pass through unchanged. The nested Address is flattened into RegionId, RegionName,
        /// CityName, StateName and CountryName, each of which is null when Address itself is null.
        /// </summary>
        public static CreateDoctorArgs ToCreateDoctorArgs(this CreateDoctorDto input)
        {
            return new CreateDoctorArgs
            {
                Id = Guid.NewGuid(),
                Code = input.Code,
                Name = input.Name,
                UserId = input.UserId,
                UserName = input.UserName ?? string.Empty,
                PhoneNumber = input.PhoneNumber,
                Email = input.Email ?? string.Empty,
                IsActive = input.IsActive,
                LockoutEnabled = input.LockoutEnabled,
                SurName = input.SurName,
                AddressLine = input.AddressLine,
                FinancialDisclosureType = input.FinancialDisclosureType,
                FinancialDisclosureValue = input.FinancialDisclosureValue,
                MedicalLicenseNumber = input.MedicalLicenseNumber,
                Note = input.Note,
                Password = input.Password ?? string.Empty,
                PatientDiscount = input.PatientDiscount,
                SignatureImage = input.SignatureImage,
                UserPhoto = input.UserPhoto,
                RegionId = input.Address?.RegionId,
                RegionName = input.Address?.RegionName,
                CityName = input.Address?.CityName,
                StateName = input.Address?.StateName,
                CountryName = input.Address?.CountryName
            };
        }

        /// <summary>
        /// Mirrors the create mapping, but it sets no Id and passes null UserName, Email and
        /// Password through as null instead of substituting empty strings. The address is flattened
        /// the same way, with every part null when Address is missing.
        /// </summary>
        public static UpdateDoctorArgs ToUpdateDoctorArgs(this UpdateDoctorDto input)
        {
            return new UpdateDoctorArgs
            {
                UserName = input.UserName,
                Password = input.Password,
                Name = input.Name,
                SurName = input.SurName,
                Email = input.Email,
                PhoneNumber = input.PhoneNumber,
                IsActive = input.IsActive,
                SignatureImage = input.SignatureImage,
                UserPhoto = input.UserPhoto,
                LockoutEnabled = input.LockoutEnabled,
                MedicalLicenseNumber = input.MedicalLicenseNumber,
                AddressLine = input.AddressLine,
                RegionId = input.Address?.RegionId,
                RegionName = input.Address?.RegionName,
                CityName = input.Address?.CityName,
                StateName = input.Address?.StateName,
                CountryName = input.Address?.CountryName,
                FinancialDisclosureType = input.FinancialDisclosureType,
                FinancialDisclosureValue = input.FinancialDisclosureValue,
                PatientDiscount = input.PatientDiscount,
                Note = input.Note,
                Code = input.Code
            };
        }

        /// <summary>
        /// Builds the read DTO positionally, so the argument order must follow the DoctorDto
        /// constructor exactly. UserId is read through !.Value, so an entity whose UserId is null
        /// throws InvalidOperationException here. Specialties, GlabUsers and AdditionalInfo are
        /// each projected into new lists, and a null Address yields a null address DTO.
        /// </summary>
        public static DoctorDto ToDoctorDto(this DoctorEntity input)
        {
            return new DoctorDto(
                input.Id,
                input.UserId!.Value,
                input.UserName,
                input.Email,
                input.Password,
                input.Name,
                input.SurName,
                input.Code,
                input.IsActive,
                input.PhoneNumber,
                input.SignatureImage,
                input.UserPhoto,
                input.LockoutEnabled,
                input.MedicalLicenseNumber,
                input.Specialties.Select(x => x.ToDoctorSpecialtyDto()).ToList(),
                input.AddressLine,
                input.Address?.ToDoctorAddressDto(),
                input.CreationTime,
                input.LastLoginDate,
                input.FinancialDisclosureType,
                input.FinancialDisclosureValue,
                input.PatientDiscount,
                input.GlabUsers.Select(x => x.ToDoctorGlabUserDto()).ToList(),
                input.AdditionalInfo.Select(x => x.ToDoctorAdditionalInfoDto()).ToList(),
                input.Note
            );
        }

        /// <summary>
        /// Passes the filter criteria through as given, so any criterion left unset stays null in
        /// the query args.
        /// </summary>
        public static DoctorCreateFilteredQueryArgs ToDoctorCreateFilteredQueryArgs(this DoctorGetListDto input)
        {
            return new DoctorCreateFilteredQueryArgs
            {
                Email = input.Email,
                Ids = input.Ids,
                UserIds = input.UserIds,
                IsActive = input.IsActive,
                Name = input.Name,
                PhoneNumber = input.PhoneNumber,
                UserName = input.UserName,
                Code = input.Code
            };
        }

        /// <summary>
        /// Turns a stored entity back into the update request shape. It keeps the Id and the stored
        /// Password, and it converts Address, specialties and Glab users to their create/update
        /// forms; a null Address stays null. This is the nested form that ToUpdateDoctorArgs later
        /// flattens again.
        /// </summary>
        public static UpdateDoctorDto ToUpdateDoctorDto(this DoctorEntity input)
        {
            return new UpdateDoctorDto
            {
                Id = input.Id,
                Code = input.Code,
                UserName = input.UserName,
                Email = input.Email,
                IsActive = input.IsActive,
                LockoutEnabled = input.LockoutEnabled,
                Name = input.Name,
                PhoneNumber = input.PhoneNumber,
                SurName = input.SurName,
                SignatureImage = input.SignatureImage,
                UserPhoto = input.UserPhoto,
                Password = input.Password,
                AddressLine = input.AddressLine,
                Address = input.Address?.ToCreateUpdateDoctorAddressDto(),
                FinancialDisclosureType = input.FinancialDisclosureType,
                FinancialDisclosureValue = input.FinancialDisclosureValue,
                MedicalLicenseNumber = input.MedicalLicenseNumber,
                Note = input.Note,
                PatientDiscount = input.PatientDiscount,
                GlabUsers = input.GlabUsers.Select(x => x.ToUpdateDoctorGlabUserDto()).ToList(),
                Specialties = input.Specialties.Select(x => x.ToUpdateDoctorSpecialtyDto()).ToList()
            };
        }

        /// <summary>
        /// Rebuilds the nested address shape that the create and update mappings flatten.
        /// </summary>
        public static CreateUpdateAddressDto ToCreateUpdateDoctorAddressDto(this DoctorAddressValueObject input)
        {
            return new CreateUpdateAddressDto
            {
                RegionId = input.RegionId,
                RegionName = input.RegionName,
                CityName = input.CityName,
                StateName = input.StateName,
                CountryName = input.CountryName
            };
        }

        /// <summary>
        /// Drops DoctorId and keeps only the specialty reference and its name, which is what an
        /// update request carries.
        /// </summary>
        public static CreateUpdateDoctorSpecialtyDto ToUpdateDoctorSpecialtyDto(this DoctorSpecialtyValueObject input)
        {
            return new CreateUpdateDoctorSpecialtyDto
            {
                SpecialtyId = input.SpecialtyId,
                Specialty = input.Specialty
            };
        }

        /// <summary>
        /// Same reduction as ToUpdateDoctorSpecialtyDto: DoctorId is dropped, leaving the Glab user
        /// id and name.
        /// </summary>
        public static CreateUpdateDoctorGlabUserDto ToUpdateDoctorGlabUserDto(this DoctorGlabUserValueObject input)
        {
            return new CreateUpdateDoctorGlabUserDto
            {
                GlabUserId = input.GlabUserId,
                GlabUserName = input.GlabUserName
            };
        }

        /// <summary>
        /// Positional, so the argument order must follow the DoctorAdditionalInfoDto constructor;
        /// the validation regex and obligatoriness travel with each value.
        /// </summary>
        public static DoctorAdditionalInfoDto ToDoctorAdditionalInfoDto(this DoctorAdditionalInfoValueObject source)
        {
            return new DoctorAdditionalInfoDto
            (
                source.DoctorId,
                source.AdditionalInfoTypeId,
                source.AdditionalInfoTypeName,
                source.AdditionalInfoValue,
                source.ValidationRegex,
                source.Obligatoriness
            );
        }

        public static AddressDto ToDoctorAddressDto(this DoctorAddressValueObject source)
        {
            return new AddressDto
            (
               source.RegionId,
               source.RegionName,
               source.CityName,
               source.StateName,
               source.CountryName
            );
        }

        /// <summary>
        /// Unlike ToUpdateDoctorGlabUserDto, this keeps DoctorId, so each read entry names its
        /// doctor.
        /// </summary>
        public static DoctorGlabUserDto ToDoctorGlabUserDto(this DoctorGlabUserValueObject source)
        {
            return new DoctorGlabUserDto(
                source.DoctorId,
                source.GlabUserId,
                source.GlabUserName
            );
        }

        /// <summary>
        /// Read-side specialty entry; it keeps the DoctorId that ToUpdateDoctorSpecialtyDto drops.
        /// </summary>
        public static DoctorSpecialtyDto ToDoctorSpecialtyDto(this DoctorSpecialtyValueObject source)
        {
            return new DoctorSpecialtyDto(
                source.DoctorId,
                source.SpecialtyId,
                source.Specialty
            );
        }
    }
}
