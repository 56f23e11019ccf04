/*
 * Request body with a title's new name; it has no field for the code.
 */
namespace gardenor.lims.adminpanel.Title;

public class UpdateTitleDto
{
    public string Name { get; set; }
}
