/*
 * Input for a new phlebotomist: display name and the linked user's id.
 */
namespace gardenor.lims.adminpanel.Phlebotomist;

public class CreatePhlebotomistDto
{
    public string Name { get; set; }

    public Guid UserId { get; set; }
}
