/*
 * Output shape of a tag: its id and name, both set by the constructor.
 */
namespace gardenor.lims.adminpanel.Tag;

public class TagDto : EntityDto<Guid>
{
    public string Name { get; set; }

    public TagDto(Guid id, string name)
    {
        Id = id;
        Name = name;
    }
}
