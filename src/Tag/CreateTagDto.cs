/*
 * Request body with the name of a tag to create.
 */
namespace gardenor.lims.adminpanel.Tag;

public class CreateTagDto
{
    public string Name { get; set; }
}
