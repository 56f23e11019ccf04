/*
 * Request body with the replacement name for an existing tag.
 */
namespace gardenor.lims.adminpanel.Tag;

public class UpdateTagDto
{
    public string Name { get; set; }
}
