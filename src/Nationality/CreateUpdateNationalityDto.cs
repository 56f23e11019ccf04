/*
 * Carries the single field, a name, used to create or rename a nationality.
 */
namespace gardenor.lims.adminpanel.Nationality;

public class CreateUpdateNationalityDto
{
    public string Name { get; set; }
}
