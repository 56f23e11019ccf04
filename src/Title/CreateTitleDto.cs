/*
 * Request body for a new title: a name and an optional code.
 */
namespace gardenor.lims.adminpanel.Title;

public class CreateTitleDto
{
    public string Name { get; set; }

    public string? Code { get; set; }
}
