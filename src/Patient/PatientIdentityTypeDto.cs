/*
 * An identity document as a data transfer object: the type's id, its copied name and an optional
 * document number, all set together through the constructor.
 */
namespace gardenor.lims.adminpanel.Patient;

public class PatientIdentityTypeDto
{
    public Guid IdentityTypeId { get; set; }

    public string IdentityTypeName { get; set; }

    public string? IdentityTypeValue { get; set; }

    public PatientIdentityTypeDto(Guid identityTypeId, string identityTypeName, string? identityTypeValue)
    {
        IdentityTypeId = identityTypeId;
        IdentityTypeName = identityTypeName;
        IdentityTypeValue = identityTypeValue;
    }
}
