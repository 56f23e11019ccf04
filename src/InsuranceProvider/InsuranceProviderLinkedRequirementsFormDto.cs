/*
 * Pairs a requirements form's id with an optional copy of its name; the only constructor sets
 * both, so there is no parameterless one.
 */
namespace gardenor.lims.adminpanel.InsuranceProvider;

public class InsuranceProviderLinkedRequirementsFormDto
{
    public Guid LinkedRequirementsFormId { get; set; }

    public string? LinkedRequirementsFormName { get; set; }

    public InsuranceProviderLinkedRequirementsFormDto(Guid linkedRequirementsFormId, string? linkedRequirementsFormName)
    {
        LinkedRequirementsFormId = linkedRequirementsFormId;
        LinkedRequirementsFormName = linkedRequirementsFormName;
    }
}
