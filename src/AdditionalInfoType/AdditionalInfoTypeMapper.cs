/*
 * Static extension methods copy fields between the additional info type entity, its DTOs and the
 * argument objects used by the domain layer. Each method is a plain field-by-field copy with no
 * validation or transformation, so a new property has to be added to every relevant method or it
 * will be dropped. The create mapping takes the new id as a parameter, while the update and filter
 * mappings carry no id.
 */
using System;
using gardenor.lims.adminpanel.Args.AdditionalInfoType;
namespace gardenor.lims.adminpanel.AdditionalInfoType;

public static class AdditionalInfoTypeMapper
{
    /// <summary>
    /// The app service uses this for every response; the DTO constructor receives values by
    /// position, so the argument order must match its parameter order.
    /// </summary>
    public static AdditionalInfoTypeDto ToAdditionalInfoTypeDto(this AdditionalInfoTypeEntity source)
    {
        return new AdditionalInfoTypeDto(
            source.Id
            , source.Name
            , source.ValidationRegex
            , source.UserObligatoriness
            , source.PatientObligatoriness
            , source.DoctorObligatoriness
            , source.PhlebotomistObligatoriness
            , source.BranchObligatoriness
            , source.RegistrationObligatoriness
            , source.InsuranceProviderObligatoriness
        );
    }
    
    
    
    /// <summary>
    /// The caller supplies the id, for example from GuidGenerator.
    /// </summary>
    public static CreateAdditionalInfoTypeArgs ToCreateAdditionalInfoTypeArgs(this CreateAdditionalInfoTypeDto source, Guid id)
    {
        return new CreateAdditionalInfoTypeArgs
        { 
            Id = id,
            Name = source.Name,
            ValidationRegex = source.ValidationRegex,
            UserObligatoriness = source.UserObligatoriness,
            PatientObligatoriness  = source.PatientObligatoriness,
            DoctorObligatoriness = source.DoctorObligatoriness,
            PhlebotomistObligatoriness = source.PhlebotomistObligatoriness,
            BranchObligatoriness = source.BranchObligatoriness,
            RegistrationObligatoriness = source.RegistrationObligatoriness,
            InsuranceProviderObligatoriness = source.InsuranceProviderObligatoriness
        };
    }
    
    
    
    /// <summary>
    /// No Id is copied, because the caller identifies the target entity separately.
    /// </summary>
    public static UpdateAdditionalInfoTypeArgs ToUpdateAdditionalInfoTypeArgs(this UpdateAdditionalInfoTypeDto source)
    {
        return new UpdateAdditionalInfoTypeArgs
        { 
            Name = source.Name,
            ValidationRegex = source.ValidationRegex,
            UserObligatoriness = source.UserObligatoriness,
            PatientObligatoriness  = source.PatientObligatoriness,
            DoctorObligatoriness = source.DoctorObligatoriness,
            PhlebotomistObligatoriness = source.PhlebotomistObligatoriness,
            BranchObligatoriness = source.BranchObligatoriness,
            RegistrationObligatoriness = source.RegistrationObligatoriness,
            InsuranceProviderObligatoriness = source.InsuranceProviderObligatoriness
        };
    }
    
    
    
    /// <summary>
    /// Only the filter criteria are copied; sorting and paging from the list input are applied by
    /// the caller to the query the manager returns.
    /// </summary>
    public static AdditionalInfoTypeCreateFilteredQueryArgs ToAdditionalInfoTypeCreateFilteredQueryArgs(this AdditionalInfoTypeGetListDto source)
    {
        return new AdditionalInfoTypeCreateFilteredQueryArgs
        {
            Name = source.Name,
            ValidationRegex = source.ValidationRegex,
            UserObligatoriness = source.UserObligatoriness,
            PatientObligatoriness  = source.PatientObligatoriness,
            DoctorObligatoriness = source.DoctorObligatoriness,
            PhlebotomistObligatoriness = source.PhlebotomistObligatoriness,
            BranchObligatoriness = source.BranchObligatoriness,
            RegistrationObligatoriness = source.RegistrationObligatoriness,
            InsuranceProviderObligatoriness = source.InsuranceProviderObligatoriness
        };
    }
    

    
}
