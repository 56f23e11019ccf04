/*
 * Create request body carrying only the specialty name.
 */
namespace gardenor.lims.adminpanel.Specialty;

public class CreateSpecialtyDto
{
    public string Name { get; set; }
}
