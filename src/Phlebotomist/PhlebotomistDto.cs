/*
 * Read model of a phlebotomist: id, name and linked user id, all set through the constructor.
 */
namespace gardenor.lims.adminpanel.Phlebotomist;

public class PhlebotomistDto : EntityDto<Guid>
{
    public string Name { get; set; }

    public Guid UserId { get; set; }

    public PhlebotomistDto(Guid id, string name, Guid userId)
    {
        Id = id;
        Name = name;
        UserId = userId;
    }
}
