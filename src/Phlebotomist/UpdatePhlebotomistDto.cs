/*
 * Name and user id input for changing a phlebotomist.
 */
namespace gardenor.lims.adminpanel.Phlebotomist;

public class UpdatePhlebotomistDto
{
    public string Name { get; set; }

    public Guid UserId { get; set; }
}
