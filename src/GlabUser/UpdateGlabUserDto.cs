/*
 * Adds the user's id and optional additional info values to the shared create-update fields.
 */
using gardenor.lims.adminpanel.AdditionalInfo;

namespace gardenor.lims.adminpanel.GlabUser;

public class UpdateGlabUserDto : CreateUpdateGlabUserDto
{
    public Guid Id { get; set; }

    public List<AdditionalInfoDtoForValueObject>? AdditionalInfo { get; set; }
}
