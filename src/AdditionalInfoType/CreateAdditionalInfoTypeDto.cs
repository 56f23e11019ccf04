/*
 * Create input for an additional info type; it adds nothing to its base.
 */
namespace gardenor.lims.adminpanel.AdditionalInfoType;

public class CreateAdditionalInfoTypeDto : CreateUpdateAdditionalInfoTypeDto
{
}
