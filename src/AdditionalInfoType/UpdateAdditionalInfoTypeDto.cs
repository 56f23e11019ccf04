/*
 * Update input for an additional info type; the id is passed separately.
 */
namespace gardenor.lims.adminpanel.AdditionalInfoType;

public class UpdateAdditionalInfoTypeDto : CreateUpdateAdditionalInfoTypeDto
{
}
