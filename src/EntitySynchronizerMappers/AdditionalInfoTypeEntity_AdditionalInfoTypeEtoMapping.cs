/*
 * Copies an AdditionalInfoTypeEntity field by field into an AdditionalInfoTypeEto. The class is an
 * ABP IObjectMapper registered as a transient dependency, so the object mapper can use it for this
 * pair of types. The type carries a separate obligatoriness value for each kind of record it can
 * apply to (user, patient, doctor, phlebotomist, branch, registration, insurance provider), plus
 * its name, validation regex and entity version. Both overloads copy the same twelve values.
 */
using Volo.Abp.DependencyInjection;
using Volo.Abp.ObjectMapping;
using gardenor.lims.adminpanel.AdditionalInfoType;

namespace gardenor.lims.adminpanel.EntitySynchronizerMappers;

public class AdditionalInfoTypeEntity_AdditionalInfoTypeEtoMapping : IObjectMapper<AdditionalInfoTypeEntity, AdditionalInfoTypeEto>, ITransientDependency
{
    /// <summary>
    /// Builds a fresh Eto; nothing in it is derived or validated, every value is taken from source
    /// as it stands.
    /// </summary>
    public AdditionalInfoTypeEto Map(AdditionalInfoTypeEntity source)
    {
        AdditionalInfoTypeEto destination = new AdditionalInfoTypeEto();
        destination.Id = source.Id;
        destination.TenantId = source.TenantId;
        destination.Name = source.Name;
        destination.ValidationRegex = source.ValidationRegex;
        // The obligatoriness values stay separate per record kind; none is merged into a single
        // flag.
        destination.UserObligatoriness = source.UserObligatoriness;
        destination.PatientObligatoriness = source.PatientObligatoriness;
        destination.DoctorObligatoriness = source.DoctorObligatoriness;
        destination.PhlebotomistObligatoriness = source.PhlebotomistObligatoriness;
        destination.BranchObligatoriness = source.BranchObligatoriness;
        destination.RegistrationObligatoriness = source.RegistrationObligatoriness;
        destination.InsuranceProviderObligatoriness = source.InsuranceProviderObligatoriness;
        destination.EntityVersion = source.EntityVersion;

        return destination;
    }

    /// <summary>
    /// Same copy as the overload above, but it fills the destination passed in and returns that
    /// same object, so members not set here keep what they held.
    /// </summary>
    public AdditionalInfoTypeEto Map(AdditionalInfoTypeEntity source, AdditionalInfoTypeEto destination)
    {
        destination.Id = source.Id;
        destination.TenantId = source.TenantId;
        destination.Name = source.Name;
        destination.ValidationRegex = source.ValidationRegex;
        destination.UserObligatoriness = source.UserObligatoriness;
        destination.PatientObligatoriness = source.PatientObligatoriness;
        destination.DoctorObligatoriness = source.DoctorObligatoriness;
        destination.PhlebotomistObligatoriness = source.PhlebotomistObligatoriness;
        destination.BranchObligatoriness = source.BranchObligatoriness;
        destination.RegistrationObligatoriness = source.RegistrationObligatoriness;
        destination.InsuranceProviderObligatoriness = source.InsuranceProviderObligatoriness;
        destination.EntityVersion = source.EntityVersion;

        return destination;
    }
}
