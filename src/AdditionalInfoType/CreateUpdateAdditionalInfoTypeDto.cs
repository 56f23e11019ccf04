/*
 * Shared input for creating and updating an additional info type: its name, an optional pattern,
 * and the obligatoriness for each of the seven kinds of record. The class is abstract, so only its
 * create and update subclasses can be instantiated.
 */
using gardenor.lims.adminpanel.Enums;

namespace gardenor.lims.adminpanel.AdditionalInfoType;

public abstract class CreateUpdateAdditionalInfoTypeDto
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
}
