/*
 * Read model of an additional info type: its name, an optional validation pattern, and one
 * obligatoriness for each of the seven kinds of record (user, patient, doctor, phlebotomist,
 * branch, registration, insurance provider).
 */
using gardenor.lims.adminpanel.Enums;

namespace gardenor.lims.adminpanel.AdditionalInfoType;

public class AdditionalInfoTypeDto : EntityDto<Guid>
{
    public string Name { get; set; }

    public string? ValidationRegex { get; set; }

    public ObligatorinessEnum UserObligatoriness { get; set; }

    public ObligatorinessEnum PatientObligatoriness { get; set; }

    public ObligatorinessEnum DoctorObligatoriness { get; set; }

    public ObligatorinessEnum PhlebotomistObligatoriness { get; set; }

    public ObligatorinessEnum BranchObligatoriness { get; set; }

    public ObligatorinessEnum RegistrationObligatoriness { get; set; }

    public ObligatorinessEnum InsuranceProviderObligatoriness { get; set; }

    /// <summary>
    /// Takes the seven obligatoriness values by position in the order user, patient, doctor,
    /// phlebotomist, branch, registration, insurance provider. All seven share one enum type, so
    /// swapped arguments still compile and land in the wrong property.
    /// </summary>
    public AdditionalInfoTypeDto(Guid id, string name, string? validationRegex, ObligatorinessEnum userObligatoriness,
        ObligatorinessEnum patientObligatoriness, ObligatorinessEnum doctorObligatoriness,
        ObligatorinessEnum phlebotomistObligatoriness, ObligatorinessEnum branchObligatoriness,
        ObligatorinessEnum registrationObligatoriness, ObligatorinessEnum insuranceProviderObligatoriness)
    {
        Id = id;
        Name = name;
        ValidationRegex = validationRegex;
        UserObligatoriness = userObligatoriness;
        PatientObligatoriness = patientObligatoriness;
        DoctorObligatoriness = doctorObligatoriness;
        PhlebotomistObligatoriness = phlebotomistObligatoriness;
        BranchObligatoriness = branchObligatoriness;
        RegistrationObligatoriness = registrationObligatoriness;
        InsuranceProviderObligatoriness = insuranceProviderObligatoriness;
    }
}
