/*
 * Input for both creating and renaming an identity type.
 */
namespace gardenor.lims.adminpanel.IdentityType;

public class CreateUpdateIdentityTypeDto
{
    public string Name { get; set; }
}
