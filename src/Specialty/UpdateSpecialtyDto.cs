/*
 * Update request body carrying only the new specialty name.
 */
namespace gardenor.lims.adminpanel.Specialty;

public class UpdateSpecialtyDto
{
    public string Name { get; set; }
}
