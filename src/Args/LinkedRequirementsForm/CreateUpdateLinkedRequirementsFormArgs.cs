/*
 * Refers to a linked requirements form by id, with an optional name.
 */
namespace gardenor.lims.adminpanel.Args.LinkedRequirementsForm;

public class CreateUpdateLinkedRequirementsFormArgs
{
    public Guid LinkedRequirementsFormId { get; set; }

    public string? LinkedRequirementsFormName { get; set; }
}
