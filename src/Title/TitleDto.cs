/*
 * Output shape of a title: its id, its name and its code, which may be null.
 */
namespace gardenor.lims.adminpanel.Title;

public class TitleDto : EntityDto<Guid>
{
    public string Name { get; set; }

    public string? Code { get; set; }

    public TitleDto(Guid id, string name, string? code)
    {
        Id = id;
        Name = name;
        Code = code;
    }
}
